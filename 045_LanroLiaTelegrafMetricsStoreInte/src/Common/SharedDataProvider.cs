/*
 * Holds the platform and REST settings in one shared instance:
 * TelegrafInterfaceProvider.LoadSettings fills both properties, and the WebServiceConfigurator
 * constructor copies them, so they are null there unless LoadSettings has run first.
 */
using LanroLia.Common;
using LanroLia.Common.InterfaceProvider.Rest.Configuration;
using LanroLia.Utils;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Common
{
    /// <summary>
    /// Singleton class for sharing data between object on start
    /// </summary>
    internal sealed class SharedDataProvider : Singleton<SharedDataProvider>
    {
        #region Ctor

        public SharedDataProvider()
        {

        }

        #endregion

        #region Public properties

        public IPlatform Platform { get; set; }

        public InterfaceProviderRestSettings Settings { get; set; }

        #endregion
    }
}
