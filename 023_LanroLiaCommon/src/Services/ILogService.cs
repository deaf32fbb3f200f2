using LanroLia.Common.Command;
using LanroLia.Common.Configuration;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Common.Services;

/// <summary>
/// The platform's log service.
/// </summary>
public interface ILogService : IPlatformService
{
    /// <summary>
    /// Packs the logs into a zip file; the result's value holds the file path.
    /// </summary>
    DtoOperationResult ZipAndSaveLogs(DtoSaveZipLogsSettings parameters, ICommandExecutionContext context);

    /// <summary>
    /// The current log level.
    /// </summary>
    int GetLogSettings();

    /// <summary>
    /// Sets the log level.
    /// </summary>
    DtoOperationResult SetLogSettingsInternal(DtoLogSettings settings);
}
