using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace LanroLia.Utils;

/// <summary>
/// Decides whether a server certificate is accepted.
/// </summary>
public delegate bool RemoteCertificateValidationHandler(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
