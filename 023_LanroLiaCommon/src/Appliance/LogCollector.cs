/*
 * Copies the listed log files into a new, randomly named subfolder of the target folder, zips them
 * there and returns a download URL made from the endpoint, that subfolder's name and the archive
 * name. Each call first deletes subfolders left by earlier calls whose names carry the same
 * prefix. If any step fails, the new subfolder is removed and the exception is rethrown.
 */
using NLog;
using LanroLia.Common.Log;
using LanroLia.Utils;

namespace LanroLia.Common.Appliance;

public class LogCollector {
    public const string LogsZipFileNamePrefix = "logs";

    private const string DownloadDestinationDirNamePrefix = "dwnld";

    /// <summary>
    /// Log paths that don't exist are skipped without error.
    /// </summary>
    public string CollectLogs(
        string targetFolder,
        List<string> logFiles,
        string endpointForDownload,
        string hostId) {
        string tempDownloadDstDirPath = null;

        try {
            // Clearing earlier download folders first means only the folder from the latest call
            // remains.
            DeleteExistingDownloadDirectory(targetFolder);

            string tempDownloadTdDirName = GenerateLogsDownloadFolderName();
            tempDownloadDstDirPath = Path.Combine(targetFolder, tempDownloadTdDirName);
            Directory.CreateDirectory(tempDownloadDstDirPath);

            // Copy logs to temp directory
            foreach (string logFile in logFiles) {
                FileInfo logFileInfo = new FileInfo(logFile);
                if (!logFileInfo.Exists)
                    continue;
                // Overwrite is on, so two logs with the same file name from different folders
                // leave only the later one.
                File.Copy(logFile, Path.Combine(tempDownloadDstDirPath, logFileInfo.Name), true);
            }
            
            string archiveName = GenerateArchiveFileName(hostId);
            string archivePath = Path.Combine(tempDownloadDstDirPath, archiveName);

            // Create archive from files
            ZipHelper.CreateFromDirectories(new List<string> { tempDownloadDstDirPath }, archivePath, null);

            // Generate URL to download archive
            return BuildRequestUrlToFile(endpointForDownload, tempDownloadTdDirName, archiveName);
        }
        catch (Exception) {
            // The path is set only once the folder name exists, so a failure during the earlier
            // cleanup deletes nothing.
            if (!string.IsNullOrEmpty(tempDownloadDstDirPath) && Directory.Exists(tempDownloadDstDirPath))
                Directory.Delete(tempDownloadDstDirPath, true);

            throw;
        }
    }

    /// <summary>
    /// The name serves as both a directory name and a URL segment, so any '/' is replaced to keep
    /// it a single segment.
    /// </summary>
    public static string GenerateLogsDownloadFolderName() =>
        DownloadDestinationDirNamePrefix +
        CryptoHelper.EncryptString(
            Guid.NewGuid().ToString(),
            CryptoHelper.RandomString(16),
            DownloadDestinationDirNamePrefix).Replace('/', '1');

    private void DeleteExistingDownloadDirectory(string dirPath) {
        if (!Directory.Exists(dirPath))
            return;

        List<string> existingDownloadDir = Directory
            .EnumerateDirectories(dirPath)
            .ToList();
        
        // Only the last path segment is matched, after backslashes become slashes.
        foreach (string dir in existingDownloadDir.Where(dir => dir.Replace("\\", "/").Split('/').Last().StartsWith(DownloadDestinationDirNamePrefix))) {
            _logger.Debug($"Deleting existing directory {dir.Replace("\\", "/")}");
            Directory.Delete(dir.Replace("\\", "/"), true);
        }
    }

    /// <summary>
    /// Trailing separators are trimmed to avoid a double slash, e.g. "api/files/" gives
    /// "api/files/{folder}/{archive}".
    /// </summary>
    private string BuildRequestUrlToFile(string endpoint, string downloadFolder, string archiveName) => 
        $"{endpoint.TrimEnd(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)}/{downloadFolder}/{archiveName}";

    private string GenerateArchiveFileName(string hostId, string prefix = LogsZipFileNamePrefix) {
        // Values below 10 get a leading zero, so hostId "h1" at 9:05:07 gives a name ending
        // "_h1_..._09_05_07.zip".
        Func<int, string> getTwoNumbers = number => number <= 9 ? $"0{number}" : number.ToString();

        var now = DateTime.Now;
        string timeMark = $"{getTwoNumbers(now.Day)}_{getTwoNumbers(now.Month)}_{getTwoNumbers(now.Year)}" +
                          $"_{getTwoNumbers(now.Hour)}_{getTwoNumbers(now.Minute)}_{getTwoNumbers(now.Second)}";

        return $"{prefix}_{hostId}_{timeMark}.zip";
    }

    private ILogger _logger = PlatformLogManager.GetDefaultLogger();
}
