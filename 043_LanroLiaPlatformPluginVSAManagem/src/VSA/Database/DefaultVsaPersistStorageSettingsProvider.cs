/*
 * Reads the PersistStorageSettings section of the given configuration into a
 * PersistStorageDefaultSettings object. A binding failure becomes a logged warning and a null
 * result.
 */
using System;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Log;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Database
{
    public class DefaultVsaPersistStorageSettingsProvider
    {
        private static readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private const string PersistStorageSettingsSection = "PersistStorageSettings";

        public static PersistStorageDefaultSettings GetPersistStorageDefaultSettings(IConfigurationRoot appConfig)
        {
            try
            {
                return appConfig.GetSection(PersistStorageSettingsSection).Get<PersistStorageDefaultSettings>();
            }
            catch (Exception e)
            {
                _logger.Warn("Failed to parse Persist Storage Settings section in configuration file: '" + e.Message + "'");
                // Get also returns null when the section is missing, so callers must treat null as
                // "no settings" in both cases.
                return null;
            }
        }
    }
}
