/*
 * Contract for the component that signs claims into a JWT string and parses strings back.
 * TokenManager copies its key, issuer, audience and resolver into a TokenSignature.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace TokenManagement
{
    public interface ITokenGenerator
    {
        SecurityKey SignInKey { get; }
        string Issuer { get; }
        string Audience { get; }
        Func<IEnumerable<SecurityKey>> SigningKeyResolver { get; }
        string GenerateToken(Claim[] claims, double sessionLifetimeInMinutes);

        JwtSecurityToken ReadToken(string jwtToken);
        IEnumerable<Claim> ReadClaimsFromToken(string token);
    }
}
