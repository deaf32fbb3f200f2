/*
 * Loads PEM certificate and private key pairs from disk and wraps them. PluginCertificatesOptions
 * holds three path pairs; a null options object is replaced with fixed default paths. Each getter
 * passes one pair to LoadPemFiles. LoadPemFiles reads both files and builds a PemCertificate,
 * which checks that the pair parses. A missing file, a read error or a pair that fails to parse
 * all yield null rather than an exception.
 */
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using static System.Net.WebRequestMethods;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Plugins.VMware
{
    internal class PluginCertificatesOptions
    {
        public string HttpsCertPath { get; set; }
        public string HttpsPrivateKeyPath { get; set; }
        public string ClusterCertPath { get; set; }
        public string ClusterPrivateKeyPath { get; set; }
        public string ClusterCertCAPath { get; set; }
        public string ClusterPrivateKeyCAPath { get; set; }
    };

    public class PemCertificate
    {
        private string _pemCertificate;
        private string _pemKey;

        public PemCertificate(string pemCert, string pemKey) 
        {
            _pemCertificate = pemCert;
            _pemKey = pemKey;

            // The certificate is built and disposed at once, so a bad PEM or a key that does not
            // match makes the constructor throw.
            using var cert = X509Certificate2.CreateFromPem(_pemCertificate.AsSpan(), _pemKey.AsSpan());
        }

        public string CertificatePem { get { return _pemCertificate; } }
        public string PrivateKeyPem { get { return _pemKey; } }

        /// <summary>
        /// Each access builds a new X509Certificate2 from the stored text, so each caller owns and
        /// disposes its own instance.
        /// </summary>
        public X509Certificate2 Certificate { get { return X509Certificate2.CreateFromPem(_pemCertificate.AsSpan(), _pemKey.AsSpan()); } }
        /// <summary>
        /// The text is encoded as ASCII; PEM text is ASCII, so the bytes match the file content.
        /// </summary>
        public byte[] PrivateKeyPemBytes { get { return Encoding.ASCII.GetBytes(_pemKey); } }
        public byte[] CertificatePemBytes { get { return Encoding.ASCII.GetBytes(_pemCertificate); } }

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

        /// <summary>
        /// Returns a new object on every call, so changing one caller's options does not affect
        /// another store.
        /// </summary>
        public static PluginCertificatesOptions GetDefaultCertificatesOptions() 
        { 
            return new PluginCertificatesOptions()
            {
                ClusterCertPath = PLUGIN_CERT_PATH,
                ClusterPrivateKeyPath = PLUGIN_CERT_KEY_PATH,
                ClusterCertCAPath = PLUGIN_CERT_CA_PATH,
                ClusterPrivateKeyCAPath = PLUGIN_CERT_CA_KEY_PATH,
                HttpsCertPath = CONSOLE_WEB_CERT_PATH,
                HttpsPrivateKeyPath = CONSOLE_WEB_KEY_PATH
            };
        }

        public PluginCertificatesOptions Options { get { return _cerOptions; } }

        /// <summary>
        /// A null argument selects the default paths below.
        /// </summary>
        public PluginCertificateStore(PluginCertificatesOptions certOptions = null)
        {
            _cerOptions = certOptions ?? GetDefaultCertificatesOptions();
        }

        protected PemCertificate LoadPemFiles(string certPath, string keyPath)
        {
            // Both files must exist; if either is missing, the method returns null without reading
            // anything.
            if (System.IO.File.Exists(certPath) && System.IO.File.Exists(keyPath))
            {
                
                try
                {
                    // File read errors and the validation exception from PemCertificate both land
                    // in the catch and end as null.
                    return new PemCertificate(System.IO.File.ReadAllText(certPath), System.IO.File.ReadAllText(keyPath));
                }
                catch
                {
                }
            }

            return null;
        }

        public PemCertificate GetClusterCertificate()
        {
            return LoadPemFiles(_cerOptions.ClusterCertPath, _cerOptions.ClusterPrivateKeyPath);
        }

        public PemCertificate GetHttpsCertificate()
        {
            return LoadPemFiles(_cerOptions.HttpsCertPath, _cerOptions.HttpsPrivateKeyPath);
        }

        public PemCertificate GetClusterCertificateCA()
        {
            return LoadPemFiles(_cerOptions.ClusterCertCAPath, _cerOptions.ClusterPrivateKeyCAPath);
        }

    }

}
