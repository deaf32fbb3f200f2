/*
 * Reads the "PersistStorageSettings" configuration section into a settings object; a null
 * configuration or a binding failure yields null, and a failure is also logged as a warning, so
 * callers must handle a null result.
 */
using Microsoft.Extensions.Configuration;
using NLog;
using LanroLia.Common.Log;
using System;

namespace LanroLia.Common.Storage
{
    public static class DefaultPersistStorageSettingsProvider
    {
        private const string PersistStorageSettingsSection = "PersistStorageSettings";

        private static readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public static PersistStorageDefaultSettings GetPersistStorageDefaultSettings(IConfigurationRoot appConfig)
        {
            try
            {
                // The null-conditional makes a null appConfig return null instead of throwing.
                return appConfig?.GetSection(PersistStorageSettingsSection).Get<PersistStorageDefaultSettings>();
            }
            catch (Exception e)
            {
                _logger.Warn($"Failed to parse Persist Storage Settings section in configuration file: '{e.Message}'");
                return null;
            }
        }
    }

    public class PersistStorageDefaultSettings
    {
        /// <summary>
        /// Stays empty when the section omits this key.
        /// </summary>
        public string DataBaseFileName { get; set; } = string.Empty;
    }
}
