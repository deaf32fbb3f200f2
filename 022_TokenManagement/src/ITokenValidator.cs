/*
 * The signatures match the lifetime and replay validator delegates of TokenValidationParameters,
 * so implementations can be assigned to those hooks during JWT validation.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;

namespace TokenManagement
{
    public interface ITokenValidator
    {
        bool ValidateTokenLifeTime(DateTime? notBefore, DateTime? expires, SecurityToken securityToken, TokenValidationParameters validationParameters);
        bool ValidateTokenReplay(DateTime? expirationTime, string securityToken, TokenValidationParameters validationParameters);
    }
}
