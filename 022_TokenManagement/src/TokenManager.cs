/*
 * Ties claim building to token generation. Both CreateToken overloads build claims through
 * ClaimsManager and pass them, with a lifetime, to the generator. ReadTokenClaims runs the reverse
 * path through the generator's parser and GetTokenInfo. Signing settings are copied once from the
 * generator at construction.
 */
using System.Security.Claims;

namespace TokenManagement
{
    public class TokenManager : ITokenManager
    {
        private ITokenGenerator _tokenGenerator;
        private ClaimsManager _claimsManager;

        public ITokenValidator TokenValidator { get;  }
        public TokenSignature Signature { get; }

        public TokenManager(ITokenGenerator tokenGenerator, ClaimsManager claimsManager, ITokenValidator tokenValidator)
        {
            _tokenGenerator = tokenGenerator;
            _claimsManager = claimsManager;
            TokenValidator = tokenValidator;
            // This is a snapshot: if the generator's key, issuer, audience or resolver change
            // later, Signature keeps the values read here.
            Signature = new TokenSignature
            {
                SignInKey = tokenGenerator.SignInKey,
                Issuer = tokenGenerator.Issuer,
                Audience = tokenGenerator.Audience,
                SigningKeyResolver = tokenGenerator.SigningKeyResolver
            };
        }

        public string CreateToken(SessionInfo session)
        {
            // Uses the short overload, so the token has empty username, role and host.
            var claims = _claimsManager.GetClaims(session.UserUid, session.SessionUid, session.AuthenticationMethod);
            return _tokenGenerator.GenerateToken(claims, session.SessionTimeInMinutes);
        }

        public string CreateToken(TokenClaims tokenClaims)
        {
            var claims = _claimsManager.GetClaims(tokenClaims.UserId, tokenClaims.Username,tokenClaims.SessionId, tokenClaims.AuthenticationMethod, tokenClaims.UserHost, tokenClaims.UserRole);
            return _tokenGenerator.GenerateToken(claims, tokenClaims.LifeTimeInMinutes);
        }

        public TokenClaims ReadTokenClaims(string token)
        {
            var securityToken = _tokenGenerator.ReadToken(token);
            return _claimsManager.GetTokenInfo(securityToken);
        }
    }
}
