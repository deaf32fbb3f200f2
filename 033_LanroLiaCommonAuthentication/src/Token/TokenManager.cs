/*
 * Issues tokens through an ITokenGenerator and records each one in a concurrent dictionary keyed
 * by the token string. A token counts as valid only while it is in that dictionary. Expired
 * entries are purged at the start of CheckTokenExists and both create methods, and RevokeToken and
 * RevokeAllTokensForSession remove entries explicitly.
 */
using NLog;
using LanroLia.Common.Log;
using System;
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace LanroLia.Common.Authentication.Token
{
    public class TokenManager : ITokenManager
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private ITokenGenerator _tokenGenerator;
        /// <summary>
        /// Key is the full token string. The value keeps the same string, its expiry, and the
        /// session id it was issued for.
        /// </summary>
        private readonly ConcurrentDictionary<string, IssuedTokenData> _issuedTokens = new ConcurrentDictionary<string, IssuedTokenData>();
        public TokenManager(ITokenGenerator tokenGen)
        {
            _tokenGenerator = tokenGen;
        }

        public ITokenGenerator TokenGenerator => _tokenGenerator;

        /// <summary>
        /// The new token gets the old token's session, user and valid-from to valid-to span. The
        /// old token is left in the dictionary.
        /// </summary>
        public string RenewToken(string token)
        {
            var oldToken = _tokenGenerator.ReadClaimsFromToken(token);
            var result = this.CreateToken(oldToken.SessionId, oldToken.UserId, oldToken.LifeTimeInMinutes);
            return result;
        }

        public TokenClaims ReadTokenClaims(string token)
        {
            return _tokenGenerator.ReadClaimsFromToken(token);
        }

        public void UpdateIssuedTokens()
        {
            // ToArray takes a snapshot, so entries can be removed from the dictionary while the
            // loop runs.
            var allTokens = _issuedTokens.ToArray();
            foreach (var tokenData in allTokens)
            {
                if (tokenData.Value.ValidTo < DateTime.UtcNow)
                {
                    // Токен устарел, удаляем
                    _issuedTokens.TryRemove(tokenData.Key, out var tmp);
                }
            }
        }

        // Проверяем серверный список - занесены ли туда данные
        public bool CheckTokenExists(string token)
        {
            // Purging first means an expired token reports false even before any revoke.
            UpdateIssuedTokens();
            return _issuedTokens.Keys.Contains(token);
        }

        public void RevokeToken(string token)
        {
            // Revoking a token that is not in the dictionary, for example one already purged as
            // expired, only logs an error.
            if (!_issuedTokens.TryRemove(token, out var token1))
            {
                _logger.Error("Failed to delete token.");
            }
        }

        public void RevokeAllTokensForSession(string sessionId)
        {
            // UserSession holds the session id given when the token was issued, so this selects
            // every token of that session.
            var tokensForRemove = _issuedTokens.Values.Where(token => token.UserSession == sessionId).ToList();
            try
            {
                foreach (var removeToken in tokensForRemove)
                {
                    // When the removal fails, the log shows only the first and last four
                    // characters of the token. Any exception in the loop is swallowed.
                    if (!_issuedTokens.TryRemove(removeToken.Value, out var removed))
                    {
                        _logger.Warn($"Failed to revoke token for session [SessionId:{sessionId}, Token:{new string(removeToken.Value.Take(4).ToArray())}XXXX{new string(removeToken.Value.Reverse().Take(4).Reverse().ToArray())}].");
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Lets the generator choose between its short and long lifetimes. CreateToken below takes
        /// an explicit lifetime in minutes.
        /// </summary>
        public string CreateNewToken(string sessionId, string userId, bool genLongTime = false)
        {
            UpdateIssuedTokens();
            var newToken = _tokenGenerator.GenerateToken(sessionId, userId, genLongTime);

            // TryAdd fails only when the same token string is already a key, and in that case an
            // error is logged but the token is still returned.
            if (!_issuedTokens.TryAdd(newToken, IssuedTokenData.CreateFromJwtToken(newToken, sessionId)))
            {
                _logger.Error("Failed to save new token.");
            }

            return newToken;
        }

        public string CreateToken(string sessionId, string userId, double sessionLifetimeInMinutes)
        {
            UpdateIssuedTokens();
            var newToken = _tokenGenerator.GenerateToken(sessionId, userId, sessionLifetimeInMinutes);

            if (!_issuedTokens.TryAdd(newToken, IssuedTokenData.CreateFromJwtToken(newToken, sessionId)))
            {
                _logger.Error("Failed to save new token.");
            }

            return newToken;
        }

        public class IssuedTokenData
        {
            public string Value
            {
                get;
                private set;
            }

            public DateTime ValidTo
            {
                get;
                private set;
            }

            public string UserSession
            {
                get;
                private set;
            }
            /// <summary>
            /// Parses the token without checking its signature to read its ValidTo, which
            /// UpdateIssuedTokens later compares with the current UTC time.
            /// </summary>
            internal static IssuedTokenData CreateFromJwtToken(string token, string userSession)
            {
                var readToken = new JwtSecurityTokenHandler().ReadJwtToken(token);
                return new IssuedTokenData
                {
                    Value = token,
                    ValidTo = readToken.ValidTo,
                    UserSession = userSession
                };
            }
        }
    }
}
