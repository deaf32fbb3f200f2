/*
 * Plain data holders for per-plugin log settings: a plugin has a name and a list of profiles, and
 * each profile has a name and an NLog level.
 */
using System.Collections.Generic;

namespace LanroLia.Common.Log.Configuration.Settings
{
    public class LogPluginSettings
    {
        public LogPluginSettings()
        { }

        public string Name { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is non-null unless a caller assigns null.
        /// </summary>
        public List<LogProfileSettings> Profiles { get; set; } = new List<LogProfileSettings>();
    }

    public class LogProfileSettings
    {
        public LogProfileSettings()
        { }

        public string Name { get; set; }

        public NLog.LogLevel LogLevel { get; set; }
    }
}
