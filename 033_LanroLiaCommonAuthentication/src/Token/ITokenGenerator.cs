using Microsoft.IdentityModel.Tokens;


namespace LanroLia.Common.Authentication.Token
{
    /// <summary>
    /// That interface provides methods to generate a JWT token.
    /// JWT does not require a data storage, but we have used a token storage API that wraps our database to 
    /// manage session and validate user's tokens. 
    /// The goal of the token storage is to allow revoking of tokens at the Application level.
    /// </summary>
    public interface ITokenGenerator
    {
        /// <summary>
        /// Returns a signature key to use for token creation.
        /// </summary>
        SecurityKey SignInKey { get; }

        /// <summary>
        /// Returns a token issuer.
        /// </summary>
        string Issuer { get; }

        /// <summary>
        /// Returns a token audience.
        /// </summary>
        string Audience { get; }

        /// <summary>
        /// Returns JWT that contains sessionId and userId as claims. 
        /// Uses default JWT lifetime.
        /// </summary>
        /// <param name="sessionId">session identifier</param>
        /// <param name="userId">user identifier</param>
        string GenerateToken(string sessionId, string userId, bool genLongTime = false);

        /// <summary>
        /// Returns JWT that contains sessionId and userId as claims.
        /// </summary>
        /// <param name="sessionId">session identifier</param>
        /// <param name="userId">user identifier</param>
        /// <param name="sessionLifetimeInMinutes">sets the lifetime of the token</param>
        string GenerateToken(string sessionId, string userId, double sessionLifetimeInMinutes);

        /// <summary>
        /// Returns claims from the specified token.
        /// </summary>
        /// <param name="token">JWT token</param>
        /// <returns>user claims</returns>
        TokenClaims ReadClaimsFromToken(string token);
    }
}
