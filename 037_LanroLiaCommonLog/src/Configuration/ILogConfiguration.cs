/*
 * Declares the contract for a logging setup: an application-wide NLog level, a log file name,
 * switches for web host logging and console output, log rotation options as name/value pairs, and
 * named profiles with per-profile levels. The Set and Register methods add entries, and the
 * enumerable properties read them back.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using System.Collections.Generic;
using LanroLia.Common.Log.Configuration.Profile;

namespace LanroLia.Common.Log.Configuration
{
    public interface ILogConfiguration
    {
        LogLevel AppLogLevel { get; set; }

        string FileName { get; set; }

        bool DisableWebHostLogging { get; set; }

        bool DisableConsoleOutput { get; set; }

        IEnumerable<KeyValuePair<string, string>> LogRotateOptions { get;  }

        IEnumerable<ILogProfile> Profiles { get; }

        IEnumerable<ILogProfileConfiguration> ProfilesConfiguration { get; }

        void SetLogRotateOption(string option, string value);

        void SetLogRotateOptions(IEnumerable<KeyValuePair<string, string>> options);

        void SetProfileConfiguration(string name, LogLevel logLevel );

        void SetProfilesConfiguration(IEnumerable<KeyValuePair<string, LogLevel>> logProfileConfigs);

        void RegisterProfile(ILogProfile profile);

        void RegisterProfiles(IEnumerable<ILogProfile> profiles);
    }

    /// <summary>
    /// Pairs a profile name, readable only, with the NLog level to apply to that profile, which can
    /// be changed.
    /// </summary>
    public interface ILogProfileConfiguration
    {
        string Name { get; }

        LogLevel Level { get; set; }
    }
}
