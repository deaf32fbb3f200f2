using LanroLia.Common.Security;

namespace RemoteNodeClient
{
    public interface IPartnerNodeClientFactory
    {
        PartnerNodeClient Create(string ip, UserContext userContext);
    }

    /// <summary>
    /// Clients that act for the given user, with a token made from the security provider's certificate.
    /// </summary>
    public class PartnerNodeClientFactory : IPartnerNodeClientFactory
    {
        private readonly ISecurityProvider _securityProvider;

        public PartnerNodeClientFactory(ISecurityProvider securityProvider)
        {
            _securityProvider = securityProvider;
        }

        public PartnerNodeClient Create(string ip, UserContext userContext)
        {
            var tokenGenerator = new TokenGeneratorByCertificate(_securityProvider, ip, userContext?.Name, userContext?.Role, userContext?.HostName);
            return new PartnerNodeClientFactoryBasedToken(tokenGenerator).Create(ip);
        }
    }

    /// <summary>
    /// Clients that authenticate with the tokens of one generator.
    /// </summary>
    public class PartnerNodeClientFactoryBasedToken
    {
        private readonly TokenGeneratorByCertificate _tokenGenerator;

        public PartnerNodeClientFactoryBasedToken(TokenGeneratorByCertificate tokenGenerator)
        {
            _tokenGenerator = tokenGenerator;
        }

        public PartnerNodeClient Create(string ip)
            => new PartnerNodeClient(ip, _tokenGenerator.GenerateToken, PartnerConnectionConfigProvider.Current);
    }
}
