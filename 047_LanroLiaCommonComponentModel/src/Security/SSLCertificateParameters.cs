using System.Security.Cryptography.X509Certificates;

namespace LanroLia.Common.Security
{
    /// <summary>
    /// The subject of the platform's local certificate authority.
    /// </summary>
    public class SSLCertificateParameters
    {
        public string CommonName { get; set; }
        public string StateOrProvinceName { get; set; }
        public string CountryName { get; set; }
        public string EmailAddress { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationalUnitName { get; set; }
    }

    /// <summary>
    /// Hands out the certificates the platform's services use.
    /// </summary>
    public interface ISecurityProvider
    {
        /// <summary>
        /// The server certificate for this address, issued by the local certificate authority.
        /// </summary>
        X509Certificate2 GetCertificate(string ip);

        /// <summary>
        /// Adds a trusted certificate; false when it is not a valid certificate.
        /// </summary>
        bool AddCertificate(byte[] certificate);
    }

    /// <summary>
    /// Where the authentication certificates are kept.
    /// </summary>
    public interface ISecurityConfigProvider
    {
        string AuthCertPath { get; }
        string AuthCertKeyPath { get; }
        string AuthThirdPartyCertDirPath { get; }
    }
}
