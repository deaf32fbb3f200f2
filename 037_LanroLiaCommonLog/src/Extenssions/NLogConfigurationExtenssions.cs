/*
 * Extension helpers over NLog configuration: GetLoggingRules walks the configured rules,
 * GetLogRotateConfig reads six archive settings from a FileTarget as strings, and ApplyLogRotate
 * writes such settings back. Writes go through one shared NLogFileTargetHelper, which maps option
 * names to FileTarget properties and converts each string to the property's type, so values from
 * GetLogRotateConfig can be passed back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NLog.Config;
using NLog.Targets;

namespace LanroLia.Common.Log.Extenssions;

internal static class NLogConfigurationExtenssions
{
    public static IEnumerable<LoggingRule> GetLoggingRules(this LoggingConfiguration config, bool includeRestRules = false)
    {
        if (config == null)
        {
            throw new ArgumentNullException("config");
        }

        foreach (var rule in config.LoggingRules)
        {
            // A rule named "rest" is skipped unless includeRestRules is set, and its child rules
            // are skipped with it.
            if (includeRestRules || rule.RuleName != "rest")
            {
                yield return rule;
                // Only direct children are yielded; children of a child rule are not visited.
                foreach (var k in rule.ChildRules)
                {
                    yield return k;
                }
            }
        }
    }


    public static LogRotateInfo GetLogRotateConfig(this FileTarget fileTarget)
    {
        if (fileTarget == null)
        {
            throw new ArgumentNullException("fileTarget");
        }

        // A null ArchiveFileName stays null, while the value settings always become text, e.g. a
        // MaxArchiveFiles of 10 becomes "10".
        return new LogRotateInfo
        {
            ArchiveAboveSize = fileTarget.ArchiveAboveSize.ToString(),
            ArchiveDateFormat = fileTarget.ArchiveDateFormat,
            ArchiveFileName = fileTarget.ArchiveFileName?.ToString(),
            ArchiveNumbering = fileTarget.ArchiveNumbering.ToString(),
            ArchiveOldFileOnStartup = fileTarget.ArchiveOldFileOnStartup.ToString(),
            MaxArchiveFiles = fileTarget.MaxArchiveFiles.ToString(),
        };
    }

    public static void ApplyLogRotate(this FileTarget fileTarget, LogRotateInfo config)
    {
        static KeyValuePair<string, string> Create(string option, string value)
        {
            return new KeyValuePair<string, string>(option, value);
        }

        if (fileTarget == null)
        {
            throw new ArgumentNullException("fileTarget");
        }
        if (config == null)
        {
            throw new ArgumentNullException("config");
        }

        // Null fields of config are passed on as null and then skipped, so they leave the target's
        // current setting as it is.
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>(6)
        {
            Create("ArchiveFileName", config.ArchiveFileName),
            Create("ArchiveNumbering", config.ArchiveNumbering),
            Create("ArchiveAboveSize", config.ArchiveAboveSize),
            Create("ArchiveOldFileOnStartup", config.ArchiveOldFileOnStartup),
            Create("ArchiveDateFormat", config.ArchiveDateFormat),
            Create("MaxArchiveFiles", config.MaxArchiveFiles)
        };
        fileTarget.ApplyLogRotate(list);
    }

    /// <summary>
    /// Lazy defers the reflection lookup until the first non-empty apply and reuses the same helper
    /// for every target after that.
    /// </summary>
    private static readonly Lazy<NLogFileTargetHelper> s_fileTargetHelper = new Lazy<NLogFileTargetHelper>(() => new NLogFileTargetHelper());

    public static void ApplyLogRotate(this FileTarget fileTarget, IEnumerable<KeyValuePair<string, string>> logRotate)
    {
        if (fileTarget == null)
        {
            throw new ArgumentNullException("fileTarget");
        }
        if (logRotate == null)
        {
            throw new ArgumentNullException("logRotate");
        }

        // An empty sequence returns before the helper is built; logRotate is enumerated twice,
        // here and in the loop.
        if (!logRotate.Any())
        {
            return;
        }

        NLogFileTargetHelper fileTargetHelper = s_fileTargetHelper.Value;
        foreach (KeyValuePair<string, string> item in logRotate)
        {
            if (item.Value != null)
            {
                // An unknown key throws ArgumentException and a bad value
                // InvalidOperationException; options set before the failing one stay set.
                fileTargetHelper.SetOption(fileTarget, item.Key, item.Value);
            }
        }
    }
}
