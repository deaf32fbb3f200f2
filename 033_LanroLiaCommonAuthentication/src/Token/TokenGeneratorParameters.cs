/*
 * Settings for the JWT generator; when unset, the generator's ValidateParameters fills them in
 * with defaults.
 */
using Microsoft.IdentityModel.Tokens;

namespace LanroLia.Common.Authentication.Token
{
    public class TokenGeneratorParameters
    {
        public string SecretKey;
        public string SecurityAlg;
        public SecurityKey SignKey;
        public string Issuer;
        public string Audience;
        public double LifetimeMinutes;
        public double LongLifetimeMinutes;
    }
}
