/*
 * Mutable carrier for the fields GetTokenInfo reads from a token, and the input
 * CreateToken(TokenClaims) uses to reissue one.
 */
using System;

namespace TokenManagement
{
    public class TokenClaims
    {
        public string UserId;
        public string Username;
        public string UserRole;
        public string UserHost;
        public string Issuer;
        public string SessionId;
        public double LifeTimeInMinutes;
        public DateTime ValidTo;
        public string AuthenticationMethod;
    }
}
