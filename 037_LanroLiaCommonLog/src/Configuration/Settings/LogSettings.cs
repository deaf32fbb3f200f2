/*
 * Carries the root log settings: a file name, the level as text, switches for web host logging and
 * console output, rotation options and plugins. GetLogLevel turns the text into an NLog level, so
 * the default "Info" becomes LogLevel.Info.
 */
using System.Collections.Generic;

using NLog;


namespace LanroLia.Common.Log.Configuration.Settings
{
    public class LogSettings
    {
        public LogSettings()
        { }

        public string FileName { get; set; }

        public string LogLevel { get; set; } = "Info";

        public bool DisableWebHostLogging { get; set; } = true;

        public bool DisableConsoleOutput { get; set; } = true;

        public Dictionary<string, string> LogRotate { get; set; } = new ();

        public List<LogPluginSettings> Plugins { get; set; } = new ();

        public LogLevel GetLogLevel() => NLog.LogLevel.FromString(LogLevel);
    }
}
