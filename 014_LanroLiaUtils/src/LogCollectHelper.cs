/*
 * Builds the names and paths used when collecting logs into a zip: a timestamped archive name, a
 * download folder name with a fixed prefix, cleanup of folders carrying that prefix, and a temp
 * subfolder path.
 */
using System.Globalization;
using NLog;

namespace LanroLia.Utils;

public static class LogCollectHelper
{
    public const string DownloadDestinationDirNamePrefix = "dwnld";
    public const string LogsZipFileNamePrefix = "logs";
    public const string TempFolderName = "temp";

    public static string GetArchiveFileName(string hostName)
    {
        // Uses local time, so host "My Host" gives "logs_MyHost_dd_MM_yyyy_HH_mm_ss.zip" with the
        // current values filled in.
        var currentTime = DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss", CultureInfo.InvariantCulture);
        return
            $"{LogsZipFileNamePrefix}_{hostName.Replace(" ", string.Empty)}_{currentTime}.zip";
    }

    public static string GetDownloadDirName()
    {
        var rnd = CryptoHelper.RandomString(16);
        // Replacing '/' with '1' keeps the encrypted text usable as a single folder name under the
        // prefix.
        return DownloadDestinationDirNamePrefix +
               CryptoHelper.EncryptString(Guid.NewGuid().ToString(), rnd, DownloadDestinationDirNamePrefix).Replace('/',
                   '1');
    }

    public static void DeleteExistingDownloadDirectory(string dirPath, ILogger logger)
    {
        if (Directory.Exists(dirPath))
            foreach (var dir in Directory.EnumerateDirectories(dirPath).ToList())
                if (dir.Replace("\\", "/").Split('/').Last().StartsWith(DownloadDestinationDirNamePrefix))
                {
                    logger.Debug("Deleting existing directory " + dir.Replace("\\", "/"));
                    Directory.Delete(dir.Replace("\\", "/"), true);
                }
    }

    public static string GetTempDirPath(string pathToDestinationZipFolder)
    {
        return Path.Combine(pathToDestinationZipFolder, TempFolderName!).Replace('\\', '/');
    }
}
