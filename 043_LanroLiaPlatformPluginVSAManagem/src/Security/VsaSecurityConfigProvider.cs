/*
 * Loads certificate locations once, in the constructor, from a JSON file at a fixed path and
 * exposes them as read-only properties. A missing or unreadable file is logged and treated as no
 * configuration. The certificate and key paths then become empty strings, while the third-party
 * certificate directory falls back to a default.
 */
using LanroLia.Common.Security;
using System;
using System.IO;
using Microsoft.Extensions.Configuration;
using NLog;
using LanroLia.Common.Log;

namespace LanroLia.Platform.Plugin.VSAManagement.Security
{
    /// <summary>
    /// This class reads fro ma file "/etc/miverel/certificate.conf" ssl certificate parameters.
    /// </summary>
    internal class VsaSecurityConfigProvider : ISecurityConfigProvider
    {
        private const string CertificatesConfigPath = "/etc/miverel/certificate.conf";
        /// <inheritdoc/>
        public string AuthCertPath { get; }
        /// <inheritdoc/>
        public string AuthCertKeyPath { get; }
        /// <inheritdoc/>
        public string AuthThirdPartyCertDirPath { get; }

        private NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();


        public VsaSecurityConfigProvider()
        {
            var appConfig = GetConfiguration(CertificatesConfigPath);

            // The null-coalescing keeps all three properties non-null; for example, a file without
            // an "https_key" entry yields an empty AuthCertKeyPath.
            AuthCertPath = GetCertPath(appConfig) ?? string.Empty;
            AuthCertKeyPath = GetCertKeyPath(appConfig) ?? string.Empty;
            AuthThirdPartyCertDirPath = GetAuthThirdPartyCertsPath(appConfig) ?? string.Empty;

            _logger.Info(
                $"Security certificates parameters: Cert path='{AuthCertPath}', Cert Key path='{AuthCertKeyPath}', Auth Certs path:='{AuthThirdPartyCertDirPath}'");
        }

        private string GetCertPath(IConfigurationRoot appConfig)
        {
            if (appConfig == null)
            {
                return null;
            }
            return appConfig.GetValue<string>("https_cert");
        }

        private string GetCertKeyPath(IConfigurationRoot appConfig)
        {
            if (appConfig == null)
            {
                return null;
            }
            return appConfig.GetValue<string>("https_key");
        }

        private string GetAuthThirdPartyCertsPath(IConfigurationRoot appConfig)
        {
            // A missing file, a missing key and an empty value all lead to the default directory
            // below.
            var certDir = appConfig?.GetValue<string>("certs_path");
            if (string.IsNullOrEmpty(certDir))
            {
                certDir = "/etc/ssl/certs";
                _logger.Warn($"Authorization certificates path not defined. Will use default value: {certDir}.");
            }
            return certDir;
        }

        private IConfigurationRoot GetConfiguration(string configPath)
        {
            try
            {
                // The JSON stream provider reads the stream during Build, so Build must run before
                // the using declaration disposes the stream at the end of the try block.
                using var fs = File.OpenRead(configPath);
                var configurationBuilder = new ConfigurationBuilder();
                configurationBuilder.AddJsonStream(fs);
                var configuration = configurationBuilder.Build();

                return configuration;
            }
            catch (Exception e)
            {
                // Every exception, including a missing file or malformed JSON, ends here and is
                // not rethrown, so the file alone never makes construction fail.
                _logger.Error($"Read certificates config '{configPath}' error: {e.Message}, \n{e.StackTrace}");
            }

            return null;
        }
    }
}
