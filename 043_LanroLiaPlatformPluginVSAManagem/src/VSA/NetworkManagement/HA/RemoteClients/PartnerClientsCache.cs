/*
 * Serves partner node clients for two cache interfaces of the same name by forwarding each request
 * to PartnerClientFactory. Nothing is stored, so every request builds a new client.
 */
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients.Factories;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.DefaultSettingsProvider;
using RemoteNodeClient;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients
{
    internal class PartnerClientsCache : IPartnerClientsCache, LanroLia.Storage.Management.RemoteClients.IPartnerClientsCache
    {
        private PartnerClientFactory _partnerClientFactory;

        public PartnerClientsCache(PartnerClientFactory partnerClientFactory)
        {
            _partnerClientFactory = partnerClientFactory;
        }

        public IPartnerNodeClient GetPartnerClientOrCreate(string nodeId, UserContext userContext)
        {
            // No lookup happens before creation, and an unknown node ID surfaces as the factory's
            // ArgumentException.
            return CreateRemotePartnerClient(nodeId, userContext);
        }

        private IPartnerNodeClient CreateRemotePartnerClient(string nodeId, UserContext userContext)
        {
            return _partnerClientFactory.Create(nodeId, userContext);
        }
    }
}
