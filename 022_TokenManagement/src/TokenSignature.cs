/*
 * Settings for signing and checking tokens: one signing key, a resolver for candidate keys, and
 * the issuer and audience.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace TokenManagement
{
    public class TokenSignature
    {
        public Func<IEnumerable<SecurityKey>> SigningKeyResolver { get; set; }
        public SecurityKey SignInKey { get; set; }
        public string Issuer { get; set; }
        public string Audience { get; set; }
    }
}
