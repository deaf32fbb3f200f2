using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.DefaultSettingsProvider
{
    /// <summary>
    /// Supplies the default adapter settings used when the appliance is initialized.
    /// </summary>
    internal interface IDefaultNetworkSettingsProvider
    {
        /// <summary>
        /// Get default network settings.
        /// </summary>
        IReadOnlyCollection<DefaultNetworkAdapterSettings> GetNetworksSettings();

        /// <summary>
        /// Should  we stop appliance initialization when invalid default port settings are detected
        /// </summary>
        bool StopOnInvalidSettings { get; }
    }
}
