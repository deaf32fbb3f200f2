/*
 * Supplies two checks whose signatures match the lifetime and replay validator delegates of
 * TokenValidationParameters. The lifetime check compares the token's ValidTo with the current UTC
 * time. The replay check needs the token to be in TokenManager's issued list, revokes it if it has
 * expired, and then needs its session to still exist in IUserSessionManager.
 */
using Microsoft.IdentityModel.Tokens;
using LanroLia.Common.Authentication.SessionManagement;
using LanroLia.Common.Configuration;
using System;

namespace LanroLia.Common.Authentication.Token
{
    public class JwtTokenValidator : ITokenValidator
    {
        private ITokenGenerator _tokenGenerator;
        private ITokenManager _tokenManager;
        private IUserSessionManager _sessionManager;

        /// <summary>
        /// Must be called before ValidateTokenReplay, because that method uses the token manager
        /// and session manager taken from the configuration here.
        /// </summary>
        public JwtTokenValidator Initialize(IPlatformConfiguration cfg)
        {
            _tokenManager = cfg.GetServiceInstance<ITokenManager>();
            _tokenGenerator = cfg.GetServiceInstance<ITokenGenerator>();
            _sessionManager = cfg.GetServiceInstance<IUserSessionManager>();
            return this;
        }

        /// <summary>
        /// Проверяет не истек ли токен
        /// </summary>
        public bool ValidateTokenLifeTime(DateTime? notBefore, DateTime? expires, SecurityToken securityToken,
            TokenValidationParameters validationParameters)
        {
            var currentTime = DateTime.UtcNow;
            // A null token makes the lifted comparison false, so the method returns true. A token
            // whose ValidTo is earlier than the current time returns false.
            if (securityToken?.ValidTo < currentTime)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Проверяет, что токен находится в списке выданных токенов, не истек и относится к существующей сессии.
        /// Истекший токен отзывается.
        /// </summary>
        public bool ValidateTokenReplay(DateTime? expirationTime, string securityToken, TokenValidationParameters validationParameters)
        {
            if (!_tokenManager.CheckTokenExists(securityToken))
            {
                return false;
            }

            var tokenClaims = _tokenManager.ReadTokenClaims(securityToken);

            // The comparison uses the expiry the validation pipeline passes in, and it applies
            // only when RequireExpirationTime is set. A failing token is also removed from the
            // issued list.
            if (validationParameters.RequireExpirationTime && (tokenClaims.ValidTo < expirationTime))
            {
                _tokenManager.RevokeToken(securityToken);
                return false;
            }

            // Ties the token to a live session: once a session is removed, for example after a
            // password change, its tokens fail here.
            var session = _sessionManager.FindSession(tokenClaims.SessionId);
            if (session == null)
            {
                return false;
            }
            return true;
        }
    }
}
