using System.Security.Claims;
using System.Threading.Tasks;
using LanroLia.Common.Authentication;
using Microsoft.IdentityModel.Tokens;

namespace LanroLia.Common.InterfaceProvider.Rest.Authentication
{
    /// <summary>
    /// Accepts the bearer tokens of partner nodes: signed with a certificate this node trusts (checked by the
    /// platform authenticator) instead of the platform's own key. Tried after the platform's own tokens.
    /// </summary>
    internal class PartnerTokenHandler : TokenHandler
    {
        private const string AuthenticationType = "Partner";
        private readonly IPlatformAuthenticator _authenticator;

        public PartnerTokenHandler(IPlatformAuthenticator authenticator)
        {
            _authenticator = authenticator;
        }

        public override Task<TokenValidationResult> ValidateTokenAsync(string token, TokenValidationParameters validationParameters)
        {
            var jwt = _authenticator.ValidateToken(token);
            return System.Threading.Tasks.Task.FromResult(jwt == null
                ? new TokenValidationResult { IsValid = false, Exception = new SecurityTokenInvalidSignatureException("The token is not signed by a trusted partner node.") }
                : new TokenValidationResult { IsValid = true, SecurityToken = jwt, ClaimsIdentity = new ClaimsIdentity(jwt.Claims, AuthenticationType) });
        }
    }
}
