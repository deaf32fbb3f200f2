/*
 * Holds the values read back from a JWT by the token generator.
 */
using System;

namespace LanroLia.Common.Authentication.Token
{
    public class TokenClaims
    {
        public string UserId;
        public string SessionId;
        public double LifeTimeInMinutes;
        public DateTime ValidTo;
    }
}
