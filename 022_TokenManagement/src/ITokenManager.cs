/*
 * Contract for issuing tokens from session or claim data, reading claims back, and exposing
 * validation and signing settings.
 */
using System.Security.Claims;

namespace TokenManagement
{
    public interface ITokenManager
    {
        string CreateToken(SessionInfo session);
        string CreateToken(TokenClaims tokenClaims);
        TokenClaims ReadTokenClaims(string token);
        ITokenValidator TokenValidator { get; }
        TokenSignature Signature { get; }

    }
}
