/*
 * Reads which PAM client to use from an optional PAM/PamClientSettings.json placed beside the
 * executing assembly. The setting is read once per process through a lazily created shared
 * instance. UsePythonPamClient selects the Python client when true and the system client
 * otherwise.
 */
using LanroLia.Utils.Linux.Pam.Interop;
using System;
using Microsoft.Extensions.Configuration;
using System.IO;
using System.Reflection;

namespace LanroLia.Utils.Linux.Pam
{
    internal class SettingsProvider
    {
        private const string ConfigFileName = "PamClientSettings.json";
        private const string UsePythonPamClientKey = "UsePythonPamClient";
        private const PamClientType DefaultPamClient = PamClientType.System;
        private static object _syncObj = new object();

        private static SettingsProvider _instance;
        public PamClientType PamClient { get; private set; }

        public static SettingsProvider GetInstance()
        {
            // Double-checked locking: the second null test inside the lock stops two threads that
            // both saw null from each building an instance.
            if (_instance is null)
            {
                lock (_syncObj)
                {
                    if (_instance is null)
                    {
                        _instance = new SettingsProvider();
                    }
                }
            }

            return _instance;
        }

        private SettingsProvider()
        {
            var appSettingFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var basePath = Path.Combine(appSettingFilePath, "PAM");
            var builder = new ConfigurationBuilder()
                .SetBasePath(basePath)
                .AddJsonFile(ConfigFileName, optional: true, reloadOnChange: true);
            var configuration = builder.Build();
            var pamClientValue = configuration.GetSection(UsePythonPamClientKey)?.Value;
            // true converts to 1 (Python) and false to 0 (System). A missing file, a missing key
            // or non-boolean text leaves the system client.
            if (bool.TryParse(pamClientValue, out bool usePythonPamClient))
                PamClient = (PamClientType)Convert.ToInt32(usePythonPamClient);
            else
                PamClient = PamClientType.System;
        }
    }
}
