/*
 * Issues and stores TLS certificates for the addresses this process listens on, from a local
 * certificate authority or from a single uploaded certificate that overrides it. GetCertificate
 * reads the uploaded file first, then an in-memory cache keyed by IP, then the CA and server PFX
 * files on disk, making and saving whatever is missing, expired or no longer matching.
 * AddCertificate writes the uploaded file that every later GetCertificate returns. Both lock the
 * same object, so file access and issuance happen one caller at a time.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Common.Security;

namespace LanroLia.Core.Services
{
    /// <summary>
    /// A local certificate authority named from <see cref="SSLCertificateParameters"/> that issues the server
    /// certificate for each listening IP. CA, server and uploaded certificates are kept as PFX files in the
    /// "certificates" folder of the application.
    /// </summary>
    internal class SecurityProvider : ISecurityProvider
    {
        private const string CaFileName = "ca.pfx";
        private const string UploadedFileName = "server.pfx";

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly SSLCertificateParameters _parameters;
        private readonly string _folder;
        /// <summary>
        /// Server certificates by the IP string exactly as passed to GetCertificate; an entry is
        /// reused only while it has not expired.
        /// </summary>
        private readonly ConcurrentDictionary<string, X509Certificate2> _certificates = new ConcurrentDictionary<string, X509Certificate2>();
        private readonly object _sync = new object();

        public SecurityProvider(SSLCertificateParameters parameters, string folder = null)
        {
            // Without parameters the CA's common name is the app domain's friendly name followed
            // by " Local CA".
            _parameters = parameters ?? new SSLCertificateParameters { CommonName = AppDomain.CurrentDomain.FriendlyName + " Local CA" };
            _folder = folder ?? Path.Combine(AppContext.BaseDirectory, "certificates");
        }

        /// <summary>
        /// Returns the uploaded certificate when there is one, otherwise the certificate issued by the local CA
        /// for this IP (made and stored on first request, renewed when expired or when the CA parameters change).
        /// </summary>
        public X509Certificate2 GetCertificate(string ip)
        {
            // Serializes the disk reads, writes and issuance, so two requests for the same IP
            // cannot both create and write the same file.
            lock (_sync)
            {
                // The uploaded file is read from disk on every call and wins over the cache and
                // the CA.
                var uploaded = Load(UploadedFileName);
                if (uploaded != null)
                    return uploaded;
                if (_certificates.TryGetValue(ip, out var cached) && cached.NotAfter > DateTime.Now)
                    return cached;

                var ca = Load(CaFileName);
                // A CA whose subject differs from the one built from the current parameters is
                // replaced. Its new subject then no longer matches the Issuer of stored server
                // certificates, so the next check reissues them too.
                if (ca == null || ca.NotAfter <= DateTime.Now || ca.Subject != GetSubject().Name)
                    ca = Save(CaFileName, CreateAuthority());
                var fileName = $"server_{ip.Replace(':', '_')}.pfx";
                var cert = Load(fileName);
                if (cert == null || cert.NotAfter <= DateTime.Now || cert.Issuer != ca.Subject)
                    cert = Save(fileName, CreateServerCertificate(ca, ip));
                _certificates[ip] = cert;
                return cert;
            }
        }

        /// <summary>
        /// Takes an uploaded PKCS#12 certificate with its private key as the server certificate; false when the
        /// bytes hold no such certificate.
        /// </summary>
        public bool AddCertificate(byte[] certificate)
        {
            try
            {
                // The bytes are read with no password, so a password-protected PKCS#12 file fails
                // here and is reported as not accepted.
                var cert = X509CertificateLoader.LoadPkcs12(certificate, null, X509KeyStorageFlags.Exportable);
                if (!cert.HasPrivateKey)
                    return false;
                lock (_sync)
                {
                    Save(UploadedFileName, cert);
                    // Drops the certificates issued by the local CA from the cache.
                    _certificates.Clear();
                }
                return true;
            }
            catch (CryptographicException ex)
            {
                _logger?.Warn($"Certificate is not accepted: {ex.Message}");
                return false;
            }
        }

        private X509Certificate2 CreateAuthority()
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest(GetSubject(), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Marks the certificate as a CA with no path length limit, as a critical extension.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            // Valid from a day in the past, so a peer whose clock runs up to a day behind already
            // accepts it, and valid for ten years.
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
        }

        private static X509Certificate2 CreateServerCertificate(X509Certificate2 ca, string ip)
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest($"CN={ip}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            // An address may name its port ("10.0.0.2:8443"): the name is the host's.
            var host = ip.Count(c => c == ':') == 1 ? ip.Split(':')[0] : ip;
            if (IPAddress.TryParse(host, out var address))
                names.AddIpAddress(address);
            else
                names.AddDnsName(host);
            request.CertificateExtensions.Add(names.Build());
            // Not a CA, so the server certificate cannot sign other certificates.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            // This OID is TLS server authentication.
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            var notAfter = DateTimeOffset.UtcNow.AddYears(2);
            // Clamps the expiry to the CA's, so the server certificate never outlives its issuer.
            // This needs a CA loaded with its private key, which Save's reload keeps.
            if (notAfter > ca.NotAfter)
                notAfter = ca.NotAfter;
            using var issued = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), notAfter, RandomNumberGenerator.GetBytes(16));
            // Create returns the certificate without a private key. The copy attaches the key
            // generated above, and the keyless instance is disposed.
            return issued.CopyWithPrivateKey(key);
        }

        private X500DistinguishedName GetSubject()
        {
            var builder = new X500DistinguishedNameBuilder();
            if (!string.IsNullOrEmpty(_parameters.EmailAddress)) builder.AddEmailAddress(_parameters.EmailAddress);
            if (!string.IsNullOrEmpty(_parameters.CountryName)) builder.AddCountryOrRegion(_parameters.CountryName);
            if (!string.IsNullOrEmpty(_parameters.StateOrProvinceName)) builder.AddStateOrProvinceName(_parameters.StateOrProvinceName);
            if (!string.IsNullOrEmpty(_parameters.OrganizationName)) builder.AddOrganizationName(_parameters.OrganizationName);
            if (!string.IsNullOrEmpty(_parameters.OrganizationalUnitName)) builder.AddOrganizationalUnitName(_parameters.OrganizationalUnitName);
            // The attributes are always added in the same order, so the subject compared in
            // GetCertificate stays equal while the parameters stay the same.
            builder.AddCommonName(_parameters.CommonName ?? "Local CA");
            return builder.Build();
        }

        private X509Certificate2 Load(string fileName)
        {
            var path = Path.Combine(_folder, fileName);
            // Returns null when the file is absent. A file that is not readable PKCS#12 throws out
            // of the caller.
            return File.Exists(path) ? X509CertificateLoader.LoadPkcs12FromFile(path, null, X509KeyStorageFlags.Exportable) : null;
        }

        private X509Certificate2 Save(string fileName, X509Certificate2 cert)
        {
            Directory.CreateDirectory(_folder);
            // Exported without a password, matching the null password Load uses.
            var bytes = cert.Export(X509ContentType.Pkcs12);
            File.WriteAllBytes(Path.Combine(_folder, fileName), bytes);
            // Returns the certificate reloaded from the saved bytes, so the caller holds the same
            // exportable form that Load later reads from disk.
            return X509CertificateLoader.LoadPkcs12(bytes, null, X509KeyStorageFlags.Exportable);
        }
    }
}
