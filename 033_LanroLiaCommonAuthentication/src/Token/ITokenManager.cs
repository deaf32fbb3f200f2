namespace LanroLia.Common.Authentication.Token
{
    /// <summary>
    /// That interface provides abstract implementation for token management. 
    /// </summary>
    public interface ITokenManager
    {
        /// <summary>
        /// Checks if token exists in a storage. Returns true on token found, otherwise returns false.
        /// </summary>
        /// <param name="token">token</param>
        bool CheckTokenExists(string token);

        /// <summary>
        /// Creates a new 'think' that holds issued tokens in memory.
        /// It can be useful if you use a database as a token storage.
        /// </summary>
        void UpdateIssuedTokens();

        /// <summary>
        /// Removes the specified token from the storage.
        /// </summary>
        /// <param name="token">token</param>
        void RevokeToken(string token);

        /// <summary>
        /// Removes all tokens for the specified session.
        /// </summary>
        /// <param name="sessionId">session identifier</param>
        void RevokeAllTokensForSession(string sessionId);

        /// <summary>
        /// Returns the token generator instance.
        /// </summary>
        ITokenGenerator TokenGenerator { get; }

        /// <summary>
        /// Creates JWT token with the specified session id and user id.
        /// </summary>
        /// <param name="sessionId">session id</param>
        /// <param name="userId">user id</param>
        /// <returns>JWT token</returns>
        string CreateNewToken(string sessionId, string userId, bool genLongTime = false);

        /// <summary>
        /// Creates JWT token with the specified session id and user id.
        /// </summary>
        /// <param name="sessionId">session id</param>
        /// <param name="userId">user id</param>
        /// <param name="sessionLifetimeInMinutes">sets custom session lifetime</param>
        string CreateToken(string sessionId, string userId, double sessionLifetimeInMinutes);

        /// <summary>
        /// Renews token.
        /// </summary>
        /// <param name="token">oldToken</param>
        /// <returns>new token</returns>
        string RenewToken(string token);

        /// <summary>
        /// Reads claims from a token through the token generator.
        /// </summary>
        TokenClaims ReadTokenClaims(string token);
    }
}
