/*
 * Loads certificate and private-key PEM pairs from file paths and wraps each pair in
 * PemCertificate. PluginCertificateStore takes path options, or fixed defaults when none are
 * given. Each getter reads its two files afresh on every call. PemCertificate checks at
 * construction that the pair parses into a certificate, then hands out the text, its ASCII bytes,
 * or a newly built X509Certificate2.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin
{
    public class PemCertificate
    {
        private string _pemCertificate;
        private string _pemKey;
        public PemCertificate(string pemCert, string pemKey)
        {
            _pemCertificate = pemCert;
            _pemKey = pemKey;
            // Builds and disposes a certificate only so that construction throws when the PEM text
            // and key cannot be combined; the object is not kept.
            using (var cert = X509Certificate2.CreateFromPem(_pemCertificate, _pemKey)) { }
        }
        public string CertificatePem
        {
            get
            {
                return _pemCertificate;
            }
        }
        public string PrivateKeyPem
        {
            get
            {
                return _pemKey;
            }
        }
        public X509Certificate2 Certificate
        {
            get
            {
                // Each read builds a new X509Certificate2 from the stored PEM, so the caller owns
                // and should dispose every instance it gets.
                return X509Certificate2.CreateFromPem(_pemCertificate, _pemKey);
            }
        }
        public byte[] PrivateKeyPemBytes
        {
            get
            {
                // ASCII suits PEM, which is base64 text with header lines.
                return Encoding.ASCII.GetBytes(_pemKey);
            }
        }

        public byte[] CertificatePemBytes
        {
            get
            {
                return Encoding.ASCII.GetBytes(_pemCertificate);
            }
        }
    }

    internal class PluginCertificateStore
    {
        private const string CONSOLE_WEB_CERT_PATH = "/etc/ssl/certs/miverel/san_and_nas_web_server.crt";
        private const string CONSOLE_WEB_KEY_PATH = "/etc/ssl/private/san_and_nas_web_server.key";
        private const string PLUGIN_CERT_PATH = "/etc/ssl/certs/miverel/san_and_nas_web_server_plugin.crt";
        private const string PLUGIN_CERT_KEY_PATH = "/etc/ssl/private/san_and_nas_web_server_plugin.key";
        private const string PLUGIN_CERT_CA_PATH = "/usr/local/share/ca-certificates/miverel_ca_plugin.crt";
        private const string PLUGIN_CERT_CA_KEY_PATH = "/etc/ssl/private/miverel_ca_plugin.key";

        private readonly PluginCertificatesOptions _cerOptions;

        public static PluginCertificatesOptions GetDefaultCertificatesOptions()
        {
            return new PluginCertificatesOptions() { 
                ClusterCertPath = PLUGIN_CERT_PATH,
                ClusterPrivateKeyPath = PLUGIN_CERT_KEY_PATH,
                ClusterCertCAPath = PLUGIN_CERT_CA_PATH,
                ClusterPrivateKeyCAPath = PLUGIN_CERT_CA_KEY_PATH,
                HttpsCertPath = CONSOLE_WEB_CERT_PATH,
                HttpsPrivateKeyPath = CONSOLE_WEB_KEY_PATH };
        }
        public PluginCertificatesOptions Options
        {
            get { return _cerOptions; }
        }

        /// <summary>
        /// A null argument selects the default paths; a supplied object is used as given, including
        /// any null paths.
        /// </summary>
        public PluginCertificateStore(PluginCertificatesOptions? certOptions = null)
        {
            _cerOptions = certOptions ?? GetDefaultCertificatesOptions();
        }

        /// <summary>
        /// Returns null when either file is absent or when reading or parsing throws; the exception
        /// is swallowed, so callers cannot tell these cases apart.
        /// </summary>
        protected PemCertificate? LoadPemFiles(string certPath, string keyPath)
        {
            if (File.Exists(certPath) && File.Exists(keyPath))
            {
                try
                {
                    return new PemCertificate(File.ReadAllText(certPath), File.ReadAllText(keyPath));
                }
                catch { }
            }
            return null;
        }

        public PemCertificate? GetClusterCertificate()
        {
            // File.Exists returns false for a null path, so an unset option makes this return null
            // rather than throw.
            return LoadPemFiles(_cerOptions.ClusterCertPath!, _cerOptions.ClusterPrivateKeyPath!);
        }

        public PemCertificate? GetHttpsCertificate()
        {
            return LoadPemFiles(_cerOptions.HttpsCertPath!, _cerOptions.HttpsPrivateKeyPath!);
        }

        public PemCertificate? GetClusterCertificateCA()
        {
            return LoadPemFiles(_cerOptions.ClusterCertCAPath!, _cerOptions.ClusterPrivateKeyCAPath!);
        }
    }
}
