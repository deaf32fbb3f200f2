/*
 * Wraps an ILogService, passing zip-and-save and settings-update calls through unchanged and
 * packaging the service's current log level into a DtoLogSettings for reads.
 */
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Services;
using LanroLia.Common.DTO;
using LanroLia.Common.Command;

namespace LanroLia.Platform.Plugin.VSAManagement.LogsManagement
{
    class InternalLogService
    {
        /// <summary>
        /// Assigned only in the constructor and used by every method.
        /// </summary>
        readonly ILogService _logService;

        #region Constructor
        public InternalLogService(ILogService logService)
        {
            _logService = logService;
        }
        #endregion

        #region Service Methods
        public DtoOperationResult ZipAndSaveLogs(DtoSaveZipLogsSettings saveZipLogsSettings, ICommandExecutionContext context)
        {
            return _logService.ZipAndSaveLogs(saveZipLogsSettings, context);
        }

        public DtoLogSettings GetLogSettings()
        {
            return new DtoLogSettings { LogLevel = _logService.GetLogSettings() };
        }

        public DtoOperationResult SetLogSettings(DtoLogSettings logSettings)
        {
            // Delegates to SetLogSettingsInternal, passing the DTO as given and returning the
            // service's result.
            return _logService.SetLogSettingsInternal(logSettings);
        }
        #endregion
    }
}
