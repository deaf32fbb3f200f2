using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Services;
using NLog;
using NLog.Targets;

namespace LanroLia.Core.Services
{
    /// <summary>
    /// The platform's log service over NLog: the log level of every rule (NLog's ordinal, 0 Trace .. 5 Fatal) and
    /// the files of its file targets packed into a zip.
    /// </summary>
    internal class LogService : ILogService, LanroLia.Common.Configuration.IPlatformService
    {
        public int GetLogSettings()
        {
            var rule = LogManager.Configuration?.LoggingRules.FirstOrDefault();
            return (rule?.Levels.FirstOrDefault() ?? LogLevel.Info).Ordinal;
        }

        public DtoOperationResult SetLogSettingsInternal(DtoLogSettings settings)
        {
            var configuration = LogManager.Configuration;
            foreach (var rule in configuration?.LoggingRules ?? Enumerable.Empty<NLog.Config.LoggingRule>())
                rule.SetLoggingLevels(LogLevel.FromOrdinal(settings.LogLevel), LogLevel.Fatal);
            LogManager.ReconfigExistingLoggers();
            return DtoOperationResult.Complete();
        }

        /// <summary>
        /// The zip goes to DestinationZipLogsPath (a folder; default the temp folder); the result's message is its path.
        /// </summary>
        public DtoOperationResult ZipAndSaveLogs(DtoSaveZipLogsSettings parameters, ICommandExecutionContext context)
        {
            var folder = string.IsNullOrEmpty(parameters?.DestinationZipLogsPath) ? Path.GetTempPath() : parameters.DestinationZipLogsPath;
            Directory.CreateDirectory(folder);
            var zipPath = Path.Combine(folder, $"logs-{DateTime.UtcNow:yyyyMMddHHmmss}.zip");
            LogManager.Flush();
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                var files = (LogManager.Configuration?.AllTargets ?? Enumerable.Empty<Target>()).OfType<FileTarget>()
                    .Select(t => Path.GetFullPath(t.FileName.Render(LogEventInfo.CreateNullEvent())))
                    .Distinct().Where(File.Exists);
                foreach (var file in files)
                {
                    using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    using var entry = zip.CreateEntry(Path.GetFileName(file)).Open();
                    source.CopyTo(entry);
                }
            }
            return DtoOperationResult.Complete(zipPath);
        }
    }
}
