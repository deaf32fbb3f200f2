/*
 * Contract for token checks: set up from a configuration root, then validate a JWT string into a
 * token.
 */
using Microsoft.Extensions.Configuration;
using System.IdentityModel.Tokens.Jwt;

namespace LanroLia.Common.Authentication
{
    public interface IPlatformAuthenticator
    {
        void Initialize (IConfigurationRoot config);
        JwtSecurityToken ValidateToken (string jwtToken);
    }
}
