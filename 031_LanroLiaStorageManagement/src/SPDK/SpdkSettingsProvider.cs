/*
 * Reads and rewrites SPDK settings kept as KEY="value" lines in a text file. GetSettings scans
 * every line for five known keys and builds SpdkSettings; later lines override earlier ones, and
 * missing keys stay empty or zero. ChangeSettings rewrites the matching lines in place, keeps all
 * other lines, and then calls ReinitializeService on the SPDK client. Both throw when the file
 * does not exist. The async methods run the synchronous ones through Task.Run.
 */
using System;
using System.Linq;
using Spdk.Client;
using NLog;
using System.IO;
using LanroLia.Common.Log;

namespace LanroLia.Storage.Management.SPDK
{
    internal class SpdkSettingsProvider : ISpdkSettingsProvider, SettingsManagement.ISpdkSettingsProvider
    {
        /// <summary>
        /// The file's existence is checked on every call, not in the constructor.
        /// </summary>
        private readonly string _spdkSettingsPath;
        /// <summary>
        /// Keys are matched case-insensitively on read but as case-sensitive substrings on write.
        /// </summary>
        private const string AllocatedMemoryMbKey = "HUGEMEM";
        private const string CpuMaskKey = "CPUMASK";
        private const string PollingMaskKey = "POLL_GROUPS_MASK";
        private const string FtlCpuMaskKey = "FTL_CORES_POOL";
        private const string BufferLargePoolCountKey = "IOBUF_LARGE_POOL_COUNT";

        private SpdkClient _spdkClient;

        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public SpdkSettingsProvider(SpdkClient spdkClient, string spdkSettingsPath)
        {
            _spdkClient = spdkClient;
            _spdkSettingsPath = spdkSettingsPath;
        }

        public Task<SpdkSettings> GetSettingsAsync() => Task.Run(GetSettings);

        public Task<SpdkSettings> ChangeSettingsAsync(SpdkSettings settings) => Task.Run(() => ChangeSettings(settings));

        public SpdkSettings GetSettings()
        {
            string configPath = _spdkSettingsPath;

            if (File.Exists(configPath))
            {
                string[] spdkConfig = File.ReadAllLines(configPath);
                _logger.Info($"SPDK configuration file:{Environment.NewLine}{string.Join(Environment.NewLine, spdkConfig)}");

                string cpuMask = string.Empty;
                string pollingMask = string.Empty;
                string ftlCpuMask = string.Empty;
                long allocatedMemory = 0;
                long bufferLargePoolCount = 0;
                foreach (string line in spdkConfig)
                {
                    // Splits on every '='; the key is the first part and the value the last, each
                    // stripped of double quotes but not of spaces. For example, 'HUGEMEM="2048"'
                    // gives the key HUGEMEM and the value 2048, and a line without '=' uses the
                    // whole line as both key and value.
                    var keyValue = line.Split('=');
                    var settingsKey = keyValue.FirstOrDefault()?.Trim('"') ?? string.Empty;
                    var settingsValue = keyValue.LastOrDefault()?.Trim('"') ?? string.Empty;

                    if (TryGetConfigValue(settingsKey, settingsValue, CpuMaskKey, out string cpuMaskResult))
                    {
                        cpuMask = cpuMaskResult;
                        continue;
                    }
                    if (TryGetConfigValue(settingsKey, settingsValue, PollingMaskKey, out string pollingMaskResult))
                    {
                        pollingMask = pollingMaskResult;
                        continue;
                    }
                    if (TryGetConfigValue(settingsKey, settingsValue, FtlCpuMaskKey, out string ftlCpuMaskResult))
                    {
                        ftlCpuMask = ftlCpuMaskResult;
                        continue;
                    }
                    if (TryGetConfigValue(settingsKey, settingsValue, AllocatedMemoryMbKey, out string allocatedMemoryResult))
                    {
                        // An unparsable number leaves 0, because long.TryParse sets its out value
                        // to 0 on failure; the pool count below behaves the same way.
                        long.TryParse(allocatedMemoryResult.Replace($"{AllocatedMemoryMbKey}=", ""), out allocatedMemory);
                        continue;
                    }
                    if(TryGetConfigValue(settingsKey, settingsValue, BufferLargePoolCountKey, out string bufferLargePoolCountResult))
                    {
                        long.TryParse(bufferLargePoolCountResult, out bufferLargePoolCount);
                        continue;
                    }
                }

                return new SpdkSettings
                {
                    AllocatedMemoryMb = allocatedMemory,
                    CpuMask = cpuMask,
                    FtlCpuMask = ftlCpuMask,
                    PollingCpuMask = pollingMask,
                    BufferLargePoolCount = bufferLargePoolCount
                };
            }

            _logger.Error("SPDK configuration file not found. Path: " + configPath);
            throw new Exception($"Configuration file {configPath} not found.");
        }

        /// <summary>
        /// The file is rewritten before the service is reinitialized, and the settings passed in
        /// are returned as given, not read back from the file.
        /// </summary>
        public SpdkSettings ChangeSettings(SpdkSettings settings)
        {
            _logger.Info($"Change SPDK settings. [AllocatedMemory: {settings.AllocatedMemoryMb} Mb, CpuMask: {settings.CpuMask}, FtlCpuMask: {settings.FtlCpuMask}, PollingCpuMask: {settings.PollingCpuMask}, BufferLargePoolCount: {settings.BufferLargePoolCount}]");

            var configPath = _spdkSettingsPath;
            if (!File.Exists(configPath))
            {
                _logger.Error("Configuration file " + configPath + " not found.");
                throw new Exception($"Configuration file {configPath} not found.");
            }

            RewriteSettingsInFile(settings, configPath);
            ApplySettings();

            return settings;
        }

        private void RewriteSettingsInFile(SpdkSettings settings, string configPath)
        {
            _logger.Info("Rewrite SPDK settings.");

            // All lines are read before the StreamWriter opens, because opening it this way
            // truncates the file.
            string[] spdkConfig = File.ReadAllLines(configPath);

            using (var writer = new StreamWriter(configPath))
            {
                foreach (string line in spdkConfig)
                {
                    var newLine = ReplaceConfigLine(line, settings);
                    writer.WriteLine(newLine);
                }
            }
        }

        private void ApplySettings()
        {
            _logger.Info("Apply SPDK settings.");
            _spdkClient.ReinitializeService();
        }

        private bool TryGetConfigValue(string lineKey, string lineValue, string templateKey, out string value)
        {
            if(lineKey.Equals(templateKey, StringComparison.InvariantCultureIgnoreCase))
            {
                value = lineValue;
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// The first key, in the order below, whose text appears in the line wins, and the whole
        /// line is replaced; other lines are written back unchanged. HUGEMEM gets 'HUGEMEM=' plus
        /// the number as its value, so 2048 is written as HUGEMEM="HUGEMEM=2048". GetSettings still
        /// reads this as 2048, because it takes the text after the last '='.
        /// </summary>
        private string ReplaceConfigLine(string line, SpdkSettings settings)
        {
            if (TryReplaceConfigLineByKey(ref line, AllocatedMemoryMbKey, $"HUGEMEM={settings.AllocatedMemoryMb}"))
                return line;
            if (TryReplaceConfigLineByKey(ref line, CpuMaskKey, settings.CpuMask))
                return line;
            if (TryReplaceConfigLineByKey(ref line, PollingMaskKey, settings.PollingCpuMask))
                return line;
            if (TryReplaceConfigLineByKey(ref line, FtlCpuMaskKey, settings.FtlCpuMask))
                return line;

            // This last check needs no early return, since the line stays unchanged when it does
            // not match.
            TryReplaceConfigLineByKey(ref line, BufferLargePoolCountKey, settings.BufferLargePoolCount.ToString());

            return line;
        }


        /// <summary>
        /// Any line containing the key text is replaced, commented or not. The value is wrapped in
        /// double quotes, and a null value gives KEY="".
        /// </summary>
        private bool TryReplaceConfigLineByKey(ref string line, string key, string value)
        {
            if (line.Contains(key))
            {
                line = key + "=" + "\"" + value + "\"";

                return true;
            }

            return false;
        }
    }
}
