/*
 * Combines several sign-in managers behind one interface by handling each operation in one of two
 * ways. Login and JWT renewal try the managers in array order and return the first result that
 * does not throw, logging each failure's message at Info and its stack trace at Debug. Logout and
 * user lookup instead pick a single manager by matching the token's "amr" claim to that manager's
 * validator authentication type. Session removal is sent to every manager.
 */
using System;
using System.Linq;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using LanroLia.Common.SignInManagement;
using LanroLia.Common.SignInManagement.Dto;
using LanroLia.Common.Log;
using NLog;
using Microsoft.IdentityModel.Tokens;

namespace AggregatedSignInManage
{
    public class AggregatedSignInManager : ISignInManager, ISessionTerminator
    {
        /// <summary>
        /// Array order is the priority order for Login and RenewJwt, and it breaks ties when two
        /// managers share an authentication type.
        /// </summary>
        private ISignInManager[] _signInManagers;
        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// Calling with no arguments gives an empty array, so Login returns the error context,
        /// RenewJwt returns null and token routing always throws.
        /// </summary>
        public AggregatedSignInManager(params ISignInManager[] signInManagers)
        {
            _signInManagers = signInManagers;
        }

        /// <summary>
        /// Removes sessions of the user matching the claim in every sign in manager.
        /// </summary>
        public void RemoveSessionsByClaim(string claimType, string claimValue)
        {
            foreach (var signInManager in _signInManagers)
            {
                // A manager that does not implement ISessionTerminator makes the cast throw
                // InvalidCastException, which is caught here so the remaining managers still run.
                try
                {
                    ((ISessionTerminator)signInManager).RemoveSessionsByClaim(claimType, claimValue);
                }
                catch(Exception ex)
                {
                    _logger.Info($"Remove session by claim error: {ex.Message}");
                    _logger.Debug($"Stack trace: {ex.StackTrace}");
                }
            }
        }

        /// <summary>
        /// Throws because the aggregate has no single validator; an aggregate nested inside another
        /// would therefore throw while the outer one routes a token.
        /// </summary>
        public ITokenValidator TokenValidator => throw new NotSupportedException();

        /// <summary>
        /// Executes login.
        /// </summary>
        /// <param name="loginParams">Login parameters.</param>
        /// <returns>Returns sign in context.</returns>
        public SignInContext Login(LoginParams loginParams)
        {
            foreach(var signInManager in _signInManagers)
            {
                try
                {
                    // The first manager that returns without throwing wins, so later managers are
                    // never asked.
                    return signInManager.Login(loginParams);
                }
                catch(Exception ex)
                {
                    _logger.Info($"Login error: {ex.Message}");
                    _logger.Debug($"Stack trace: {ex.StackTrace}");
                }
            }

            // Reached only when every manager threw or the array is empty.
            return new SignInContext(new AuthenticationContext("Unknown error."));
        }

        /// <summary>
        /// Executes logout.
        /// </summary>
        /// <param name="token">Token of the user.</param>
        /// <returns>Returns true if logout was valid, otherwise false.</returns>
        public bool Logout(string token)
        {
            return GetSignInManagerBasedOnToken(token).Logout(token);
        }

        /// <summary>
        /// Renews user token.
        /// </summary>
        /// <param name="token">User token.</param>
        /// <returns>New user token.</returns>
        public AuthTokens RenewJwt(string token)
        {
            foreach (var signInManager in _signInManagers)
            {
                try
                {
                    return signInManager.RenewJwt(token);
                }
                catch(Exception ex)
                {
                    _logger.Info($"Renew JWT error: {ex.Message}");
                    _logger.Debug($"Stack trace: {ex.StackTrace}");
                }
            }

            // Callers get null rather than an exception when every manager failed.
            return null;
        }

        /// <summary>
        /// Gets user by token.
        /// </summary>
        public UserSessionContext GetUserByToken(string token)
        {
            return GetSignInManagerBasedOnToken(token).GetUserByToken(token);
        }

        /// <summary>
        /// Gets sign in manager based on type in token (amr claim).
        /// </summary>
        /// <param name="token">Token to look for type.</param>
        private ISignInManager GetSignInManagerBasedOnToken(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            if (handler.CanReadToken(token))
            {
                // The token is only parsed here; its signature and lifetime are not checked.
                var jwtToken = handler.ReadJwtToken(token);

                // A token without an "amr" claim yields an empty string, which matches only a
                // manager whose AuthenticationType is also empty.
                var authType = jwtToken.Claims?.FirstOrDefault(p => "amr" == p.Type)?.Value ?? string.Empty;

                // For example, an "amr" of "ldap" selects the first manager whose validation
                // parameters have AuthenticationType "ldap".
                var signInManager = _signInManagers.FirstOrDefault(p => p.TokenValidator.TokenValidationParameters.AuthenticationType == authType);
                if (signInManager == null)
                {
                    throw new Exception("Token not supported. SignInManager for token was not found.");
                }            

                return signInManager;
            }

            // Strings that are not in JWT form are rejected before any manager is consulted.
            throw new Exception("Token not supported.");
        }
    }
}
