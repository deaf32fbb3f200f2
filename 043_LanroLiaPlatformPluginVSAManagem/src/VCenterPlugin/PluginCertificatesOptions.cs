/*
 * Holds the paths of the HTTPS certificate and key, and of the cluster certificate and CA pairs,
 * that PluginCertificateStore reads.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin
{
    class PluginCertificatesOptions
    {
        public string HttpsCertPath { get; set; }
        public string HttpsPrivateKeyPath { get; set; }
        public string ClusterCertPath { get; set; }
        public string ClusterPrivateKeyPath { get; set; }
        public string ClusterCertCAPath { get; set; }
        public string ClusterPrivateKeyCAPath { get; set; }
    }
}
