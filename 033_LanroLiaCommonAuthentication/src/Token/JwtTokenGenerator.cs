/*
 * Builds and parses HMAC-signed JWTs that carry a session id in the "sid" claim and a user id in
 * the "jti" claim. The constructor fills defaults into the parameter object it is given and keeps
 * that object, so later reads of issuer, key and lifetimes come from it. The short-lifetime or
 * long-lifetime overload picks a duration and forwards it to the explicit-lifetime overload.
 * ReadClaimsFromToken recovers the ids and the span between the token's valid-from and valid-to
 * times.
 */
using Microsoft.IdentityModel.Tokens;
using NLog;
using LanroLia.Common.Log;
using System;
using System.Linq;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace LanroLia.Common.Authentication.Token
{
    public class JwtTokenGenerator : ITokenGenerator
    {
        private static readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        private const string DefaultSecurityAlgorithm = "HS256";
        private const double DefaultLifetimeMinutes = 30;
        /// <summary>
        /// 60 * 24 * 30 = 43200 minutes.
        /// </summary>
        private const double DefaultLongLifetimeMinutes = 60 * 24 * 30; // 30 дней
        private const string DefaultIssuerName = "issuer";
        private const string DefaultAudienceName = "audience";

        private TokenGeneratorParameters _params;

        public JwtTokenGenerator(TokenGeneratorParameters generatorParams)
        {
            // The caller's object is changed in place by ValidateParameters. A null argument
            // leaves _params null.
            _params = ValidateParameters(generatorParams);
        }

        private string Algorithm => _params.SecurityAlg;
        private double LifetimeMinutes => _params.LifetimeMinutes;
        private double LongLifetimeMinutes => _params.LongLifetimeMinutes;

        public SecurityKey SignInKey => _params.SignKey;

        /// <summary>
        /// ValidateParameters has already set issuer and audience, so these fallbacks apply only if
        /// the shared parameter object is set back to null later.
        /// </summary>
        public string Issuer => _params.Issuer ?? DefaultIssuerName;

        public string Audience => _params.Audience ?? DefaultAudienceName;

        /// <summary>
        /// ReadClaimsFromToken looks up the claim names "sid" and "jti", so the two methods must
        /// use the same names.
        /// </summary>
        public string GenerateToken(string sessionUid, string userUid, double lifetimeInMinutes)
        {
            var tokenClaims = new Claim[]
            {
                new Claim("sid", sessionUid),
                new Claim("jti", userUid)
            };
            var jwtToken = GenerateJwtTokenInternal(tokenClaims, lifetimeInMinutes);
            return new JwtSecurityTokenHandler().WriteToken(jwtToken);
        }

        /// <summary>
        /// With the default parameters, genLongTime true gives a lifetime of 43200 minutes and
        /// false gives 30.
        /// </summary>
        public string GenerateToken(string sessionUid, string userUid, bool genLongTime = false)
        {
            var lifetime = genLongTime ? LongLifetimeMinutes : LifetimeMinutes;
            var result = GenerateToken(sessionUid, userUid, lifetime);
            return result;
        }

        /// <summary>
        /// ReadJwtToken only parses the token and does not check its signature. For a token valid
        /// from 10:00 to 10:30, LifeTimeInMinutes is 30, and TokenManager.RenewToken reuses that
        /// span for the new token.
        /// </summary>
        public TokenClaims ReadClaimsFromToken(string jwtToken)
        {
            var token = new JwtSecurityTokenHandler().ReadJwtToken(jwtToken);
            var lifetimeTotalMinutes = (token.ValidTo - token.ValidFrom).TotalMinutes;
            var result = new TokenClaims
            {
                SessionId = token.Claims.FirstOrDefault(p => p.Type == "sid")?.Value,
                UserId = token.Claims.FirstOrDefault(p => p.Type == "jti")?.Value,
                LifeTimeInMinutes = lifetimeTotalMinutes,
                ValidTo = token.ValidTo,
            };
            return result;
        }

        private JwtSecurityToken GenerateJwtTokenInternal(Claim[] claims, double jwtLifetimeMinutes)
        {
            // The not-before time is the current UTC time, and the expiry is the current UTC time
            // plus the lifetime, signed with SignInKey and Algorithm.
            var jwtToken = new JwtSecurityToken(
                Issuer,
                Audience,
                claims,
                DateTime.UtcNow,
                DateTime.UtcNow.AddMinutes(jwtLifetimeMinutes),
                new SigningCredentials(SignInKey, Algorithm));

            return jwtToken;
        }

        /// <summary>
        /// Fills in defaults for any missing value. A lifetime of exactly 0 becomes the default,
        /// while other values, negatives included, are kept as given.
        /// </summary>
        private static TokenGeneratorParameters ValidateParameters(TokenGeneratorParameters tokenParams)
        {
            if (tokenParams == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(tokenParams.Issuer))
            {
                tokenParams.Issuer = DefaultIssuerName;
            }

            if (string.IsNullOrEmpty(tokenParams.Audience))
            {
                tokenParams.Audience = DefaultAudienceName;
            }

            if (tokenParams.LongLifetimeMinutes == 0)
            {
                tokenParams.LongLifetimeMinutes = DefaultLongLifetimeMinutes;
            }

            if (tokenParams.LifetimeMinutes == 0)
            {
                tokenParams.LifetimeMinutes = DefaultLifetimeMinutes;
            }

            if (tokenParams.SignKey == null)
            {
                if (string.IsNullOrEmpty(tokenParams.SecretKey))
                {
                    // Создаем random 128-битный ключ
                    tokenParams.SecretKey = Guid.NewGuid().ToString();
                }
                // A GUID string has 36 characters, so its UTF-8 form is 36 bytes and Take(32)
                // keeps 32 of them. A caller's secret longer than 32 bytes is also cut to its
                // first 32 bytes.
                tokenParams.SignKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(tokenParams.SecretKey).Take(32).ToArray());
            }

            if (string.IsNullOrEmpty(tokenParams.SecurityAlg))
            {
                tokenParams.SecurityAlg = DefaultSecurityAlgorithm;
            }

            return tokenParams;
        }

        /// <summary>
        /// Each call makes a new random secret, so tokens signed with one result's key do not
        /// verify against a key derived from another call.
        /// </summary>
        public static TokenGeneratorParameters CreateDefaultParameters()
        {
            var result = new TokenGeneratorParameters
            {
                Audience = DefaultAudienceName,
                Issuer = DefaultIssuerName,
                LifetimeMinutes = DefaultLifetimeMinutes,
                LongLifetimeMinutes = DefaultLongLifetimeMinutes,
                SecretKey = Guid.NewGuid().ToString(),
                SecurityAlg = DefaultSecurityAlgorithm
            };
            result.SignKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(result.SecretKey).Take(32).ToArray());
            return result;
        }
    }
}
