/*
 * Converts between user and session fields and JWT claims. GetClaims packs the fields into seven
 * claims under fixed type names. GetTokenInfo reads a parsed token back into TokenClaims by
 * looking up the same names, so both sides must keep matching type strings.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;

namespace TokenManagement
{
    public class ClaimsManager
    {
        private const string RoleClaimName = "role";
        private const string UserHostClaimName = "host";

        /// <summary>
        /// Still yields all seven claims, but sub, iss, role and host carry empty values.
        /// </summary>
        public Claim[] GetClaims(string userId, string sessionId, string authenticationMethod) => GetClaims(userId, string.Empty, sessionId, authenticationMethod, string.Empty, string.Empty);

        public Claim[] GetClaims(string userId, string username, string sessionId, string authenticationMethod, string userHost, string userRole)
        {
            // Nulls become empty strings so every claim exists; userHost fills both iss and host,
            // and userId goes under jti.
            var claims = new Claim[]
            {
                new Claim("sid", sessionId ?? string.Empty),
                new Claim("jti", userId ?? string.Empty),
                new Claim("sub", username ?? string.Empty),
                new Claim("iss", userHost ?? string.Empty),
                new Claim("amr", authenticationMethod ?? string.Empty),
                new Claim(RoleClaimName, userRole ?? string.Empty),
                new Claim(UserHostClaimName, userHost ?? string.Empty)
            };

            return claims;
        }


        public TokenClaims GetTokenInfo(JwtSecurityToken securityToken)
        {
            // The first claim of each type wins; an absent type gives null, while a claim written
            // with an empty value reads back as empty.
            var sessionId = securityToken.Claims.FirstOrDefault(p => p.Type == "sid")?.Value;
            var userId = securityToken.Claims.FirstOrDefault(p => p.Type == "jti")?.Value;
            var username = securityToken.Claims.FirstOrDefault(p => p.Type == "sub")?.Value;
            var issuer = securityToken.Claims.FirstOrDefault(p => p.Type == "iss")?.Value;
            var amr = securityToken.Claims.FirstOrDefault(p => p.Type == "amr")?.Value;
            var userRole = securityToken.Claims.FirstOrDefault(p => p.Type == RoleClaimName)?.Value;
            var userHost = securityToken.Claims.FirstOrDefault(p => p.Type == UserHostClaimName)?.Value;

            // This is the span between the validity bounds; for example, ValidFrom 10:00 and
            // ValidTo 10:30 give 30.0 minutes.
            var lifeTime = (securityToken.ValidTo - securityToken.ValidFrom).TotalMinutes;
            var tokenClaims = new TokenClaims
            { 
                UserId = userId, 
                Username = username, 
                Issuer = issuer,  
                SessionId = sessionId, 
                LifeTimeInMinutes = lifeTime, 
                ValidTo = securityToken.ValidTo,
                AuthenticationMethod = amr,
                UserRole = userRole,
                UserHost = userHost
            };
            return tokenClaims;
        }
    }
}
