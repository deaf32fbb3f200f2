/*
 * Authenticator that ignores configuration and accepts any input: ValidateToken returns a new
 * empty JwtSecurityToken on each call, never null, with no signature, lifetime or subject check.
 */
using System.Security.Claims;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.Extensions.Configuration;

namespace LanroLia.Common.Authentication.Stub
{
    public class PlatformAuthenticatorStub : IPlatformAuthenticator
    {
        public PlatformAuthenticatorStub (IConfigurationRoot config) {}

        public void Initialize (IConfigurationRoot config)
        {}

        public JwtSecurityToken ValidateToken (string jwtToken)
        {
            return new JwtSecurityToken();
        }
    }
}
