/*
 * Each call to GenerateToken looks up the partner's certificate again and issues a new JWT valid
 * from now for thirty minutes. Because PartnerNodeClient calls its token provider for every
 * request, passing GenerateToken as that provider gives each request a fresh token.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using LanroLia.Common.Security;
using Microsoft.IdentityModel.Tokens;

namespace RemoteNodeClient
{
    /// <summary>
    /// Makes the bearer token a partner node accepts: the caller's name, role and host, signed with
    /// the certificate the security provider holds for the partner's address.
    /// </summary>
    public class TokenGeneratorByCertificate
    {
        public const string HostClaimType = "host";
        /// <summary>
        /// The lifetime only has to cover one request when a token is generated per request.
        /// </summary>
        private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(30);

        private readonly ISecurityProvider _securityProvider;
        private readonly string _ip;
        private readonly string _userName;
        private readonly string _role;
        private readonly string _host;

        public TokenGeneratorByCertificate(ISecurityProvider securityProvider, string ip, string userName, string role, string host)
        {
            _securityProvider = securityProvider;
            _ip = ip;
            _userName = userName;
            _role = role;
            _host = host;
        }

        public string GenerateToken()
        {
            // A missing certificate throws here, inside the request send, before any HTTP traffic.
            var certificate = _securityProvider.GetCertificate(_ip)
                ?? throw new InvalidOperationException($"No certificate for the partner node '{_ip}'.");
            // Null fields become empty strings, so all four claims are always present; the user
            // name is written as both the subject and the name claim.
            var claims = new[]
            {
                new Claim(JwtRegisteredClaimNames.Sub, _userName ?? string.Empty),
                new Claim(ClaimTypes.Name, _userName ?? string.Empty),
                new Claim(ClaimTypes.Role, _role ?? string.Empty),
                new Claim(HostClaimType, _host ?? string.Empty)
            };
            // The issuer is the host as given, which can be null. The signature uses the
            // certificate's key through X509SigningCredentials.
            var token = new JwtSecurityToken(
                issuer: _host,
                claims: claims,
                notBefore: DateTime.UtcNow,
                expires: DateTime.UtcNow.Add(Lifetime),
                signingCredentials: new X509SigningCredentials(certificate));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }
}
