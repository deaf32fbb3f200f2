/*
 * Builds InternalLogService instances around the ILogService taken from the platform's service
 * container.
 */
using LanroLia.Common;
using LanroLia.Common.Services;

namespace LanroLia.Platform.Plugin.VSAManagement.LogsManagement
{
    /// <summary>
    /// Создает экземпляры InternalLogService
    /// </summary>
    internal class LogServiceFactory
    {
        readonly IPlatform _platform;
        #region Constructor
        public LogServiceFactory(IPlatform platform)
        {
            _platform = platform;
        }
        #endregion

        public InternalLogService Create()
        {
            // ILogService is looked up again on every call rather than stored in the factory.
            return new InternalLogService(_platform.Services.GetService<ILogService>());
        }
    }
}
