/*
 * Holds a logging configuration that is built up in memory by calls. Both constructors set the
 * application level, Info unless one is given, and create three empty lists. The Register and Set
 * methods append to those lists, and the read-only enumerable properties expose them in insertion
 * order. No method here checks for repeated names, so each call adds a separate entry.
 * LogConfigurationConstants groups the settings section name, default file names and NLog rule and
 * target names. LogProfileConfiguration pairs a profile name with a level.
 */
using System.Collections.Generic;

using NLog;
using NLog.Config;
using NLog.Targets;

namespace LanroLia.Common.Log.Configuration
{
    public class LogConfiguration : ILogConfiguration
    {
        public LogConfiguration()
        {
            AppLogLevel = NLog.LogLevel.Info;

            // Init must run in every constructor, because the list fields have no initializers and
            // each Register or Set call would otherwise hit a null list.
            Init();
        }

        public LogConfiguration(LogLevel appLogLevel)
        {
            AppLogLevel = appLogLevel;

            Init();
        }

        private void Init()
        {
            _profiles = new List<Profile.ILogProfile>();
            _logRotate = new List<KeyValuePair<string, string>>();
            _profileConfigs = new List<ILogProfileConfiguration>();
        }

        // ILogConfiguration's properties
        public LogLevel AppLogLevel { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Web host logging and console output both stay disabled unless a caller sets these to
        /// false.
        /// </summary>
        public bool DisableWebHostLogging { get; set; } = true;

        public bool DisableConsoleOutput { get; set; } = true;

        /// <summary>
        /// Returns the live list rather than a snapshot, so entries added later also appear when it
        /// is enumerated.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> LogRotateOptions { get => _logRotate; }

        public IEnumerable<Profile.ILogProfile> Profiles { get => _profiles; }

        public IEnumerable<ILogProfileConfiguration> ProfilesConfiguration { get => _profileConfigs; }

        // ILogConfiguration's methods
        public void RegisterProfile(Profile.ILogProfile profile)
        {
            _profiles.Add(profile);
        }

        public void RegisterProfiles(IEnumerable<Profile.ILogProfile> profiles)
        {
            _profiles.AddRange(profiles);
        }

        public void SetLogRotateOption(string option, string value)
        {
            _logRotate.Add(new KeyValuePair<string, string>(option, value));
        }

        public void SetLogRotateOptions(IEnumerable<KeyValuePair<string, string>> options)
        {
            _logRotate.AddRange(options);
        }

        public void SetProfileConfiguration(string name, NLog.LogLevel logLevel)
        {
            _profileConfigs.Add(new LogProfileConfiguration(name, logLevel));
        }

        /// <summary>
        /// Each pair becomes its own entry, so a repeated key is kept twice; for example ("Web",
        /// Debug) then ("Web", Warn) adds two items.
        /// </summary>
        public void SetProfilesConfiguration(IEnumerable<KeyValuePair<string, NLog.LogLevel>> logProfileConfigs)
        {
            foreach (var logProfileConfig in logProfileConfigs)
            {
                SetProfileConfiguration(logProfileConfig.Key, logProfileConfig.Value);
            }
        }

        private List<Profile.ILogProfile> _profiles;
        private List<KeyValuePair<string, string>> _logRotate;
        private List<ILogProfileConfiguration> _profileConfigs;
    }


    internal class LogConfigurationConstants
    {
        public const string SettingsRootPath = "Log";

        public const string DefaultLogFileName = @"Logs/LanroLia.log";

        public class NLog
        {
            public const string ConfigFileName = "NLog.config";
            public const string InternalFileName = "internal-nlog.txt";

            public const string RestRuleName = "rest";
            public const string AllRuleName = "all";

            public class Targets
            {
                public const string FileName = "dbg_default";
                public const string FileExpression = @"//{0}:target[@name='{1}']";

                public const string ConsoleName = "console_log";
            }
        }
    }

    public class LogProfileConfiguration : ILogProfileConfiguration
    {
        /// <summary>
        /// With only a name given, the level defaults to Info.
        /// </summary>
        public LogProfileConfiguration(string name)
        {
            Name = name;
            Level = NLog.LogLevel.Info;
        }

        public LogProfileConfiguration(string name, LogLevel level)
        {
            Name = name;
            Level = level;
        }

        // ILogProfileConfiguration's properties
        public string Name { get; }

        public LogLevel Level { get; set; }

        public override string ToString()
        {
            return $"{Name}: {Level}";
        }
    }
}
