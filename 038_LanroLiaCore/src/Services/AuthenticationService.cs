/*
 * Gives the identity layer its user and role stores and the JWT validation settings. The user
 * store is looked up in the configuration on each call, while one role store object lives as long
 * as this service.
 */
using System;
using Microsoft.AspNetCore.Identity;
using Microsoft.IdentityModel.Tokens;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.Authentication.Identity.Stores;
using LanroLia.Common.Authentication.Token;
using LanroLia.Common.Configuration;
using LanroLia.Common.Services;

namespace LanroLia.Core.Services
{
    /// <summary>
    /// Users come from the registered <see cref="IPlatformUserStore"/>; tokens are checked against the key,
    /// issuer and audience of the registered token generator, and against the issued tokens and live sessions.
    /// </summary>
    internal class AuthenticationService : IAuthenticationService
    {
        private readonly IPlatformConfiguration _configuration;
        private readonly RoleRuntimeStore _roleStore = new RoleRuntimeStore();

        public AuthenticationService(IPlatformConfiguration configuration)
        {
            _configuration = configuration;
        }

        public IUserStore<DtoUser> GetUserStore()
        {
            // Returns null when no IPlatformUserStore has been registered.
            return _configuration.GetServiceInstance<IPlatformUserStore>();
        }

        public IRoleStore<DtoUserRole> GetRoleStore()
        {
            return _roleStore;
        }

        public TokenValidationParameters GetTokenValidationParameters()
        {
            var generator = _configuration.GetServiceInstance<ITokenGenerator>();
            // Each call builds a new validator and reads the generator's current key, issuer and
            // audience.
            var validator = new JwtTokenValidator().Initialize(_configuration);
            // A ClockSkew of zero removes the default five-minute tolerance, so a token is
            // rejected the moment it expires. Lifetime and replay go to the validator's callbacks
            // instead of the built-in checks.
            return new TokenValidationParameters
            {
                ValidateIssuer = true,
                ValidIssuer = generator.Issuer,
                ValidateAudience = true,
                ValidAudience = generator.Audience,
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = generator.SignInKey,
                ValidateLifetime = true,
                LifetimeValidator = validator.ValidateTokenLifeTime,
                ValidateTokenReplay = true,
                TokenReplayValidator = validator.ValidateTokenReplay,
                ClockSkew = TimeSpan.Zero
            };
        }
    }
}
