using Microsoft.IdentityModel.Tokens;

using System;

namespace LanroLia.Common.Authentication.Token
{
    /// <summary>
    /// Hooks for TokenValidationParameters that check tokens against the token storage, so revoked
    /// tokens fail validation even while their signature is still valid.
    /// </summary>
    public interface ITokenValidator
    {
        /// <summary>
        /// That method is usually called in the TokenValidationParameters.LifetimeValidator.
        /// </summary>
        /// <param name="notBefore">token lifetime. In common cases it’s token issuance time.</param>
        /// <param name="expires">token termination time.</param>
        /// <param name="securityToken">Security token.</param>
        /// <param name="validationParameters">The validation parameters for JWT token validation.</param>
        /// <returns>Returns true, if the security token is in the token storage, otherwise returns false.</returns>
        bool ValidateTokenLifeTime(DateTime? notBefore, DateTime? expires, SecurityToken securityToken, TokenValidationParameters validationParameters);

        /// <summary>
        /// That method is usually called in the TokenValidationParameters.TokenReplayValidator.
        /// </summary>
        /// <param name="expirationTime">token termination time.</param>
        /// <param name="securityToken">Security token.</param>
        /// <param name="validationParameters">The validation parameters for JWT token validation.</param>
        /// <returns>Returns true, if the security token is in the token storage, otherwise returns false.</returns>
        bool ValidateTokenReplay(DateTime? expirationTime, string securityToken, TokenValidationParameters validationParameters);
    }
}
