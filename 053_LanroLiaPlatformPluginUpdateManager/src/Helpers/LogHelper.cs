using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace LanroLia.Platform.Plugin.UpdateManager.Helpers
{
    public static class LogHelper
    {
        /// <summary>
        /// Name of the logger (and prefix of its child loggers) that the bash client writes to.
        /// </summary>
        public const string BashClientLoggerName = "BashClient";
        private const string BashClientTargetName = "BashClientLog";
        private const string DefaultBashClientLogFileName = "logs/bash_client.log";

        /// <summary>
        /// Adds a file target for the bash client loggers to the NLog configuration. A relative file
        /// name is taken from the application folder; no name gives "logs/bash_client.log". The
        /// first line is written at once, so the log file exists from the start.
        /// </summary>
        public static void InitializeBashClientLog(string fileName)
        {
            var filePath = Path.Combine(AppContext.BaseDirectory,
                string.IsNullOrWhiteSpace(fileName) ? DefaultBashClientLogFileName : fileName);

            var config = LogManager.Configuration ?? new LoggingConfiguration();
            var target = new FileTarget(BashClientTargetName)
            {
                FileName = filePath,
                Layout = "${longdate}|${level:uppercase=true}|${logger}|${message}${onexception:|${exception:format=tostring}}"
            };
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, target, BashClientLoggerName + "*");
            LogManager.Configuration = config;

            LogManager.GetLogger(BashClientLoggerName).Info($"Bash client log started: '{filePath}'.");
            LogManager.Flush();
        }
    }
}
