/*
 * Declares log operations: packing logs into a zip, reading a saved archive by task id, and
 * reading or changing log settings.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    public interface ILogsServiceProvider
    {
        /// <summary>
        /// The flag passes whether the request came over HTTPS, and the result is an asynchronous
        /// operation result rather than the archive itself.
        /// </summary>
        AsyncOperationResult ZipAndSaveLogs(bool requestIsHttps);
        SaveZipLogsModel GetSavedLogsByTaskId(string taskId);

        LogSettingsModel GetLogSettings();

        AsyncOperationResult SetLogSettings(LogSettingsParam logSettingsParam);
    }
}
