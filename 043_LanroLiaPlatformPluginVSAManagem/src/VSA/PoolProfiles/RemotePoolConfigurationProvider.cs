/*
 * Answers the same two profile queries for a partner node by forwarding them through a remote
 * client and mapping models both ways. Each call gets the client for this provider's NodeId from
 * the cache, or creates it, using the user from the command context. No disk grouping or
 * validation happens here; the partner node does it.
 */
using RemoteNodeClient;
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Storage.Management.Helpers.CommandContext;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using LanroLia.Common.Data.Model.Mapper;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    internal class RemotePoolConfigurationProvider : INodePoolConfigurationProvider, IPoolConfigurationProvider
    {
        public string NodeId { get; }
        /// <summary>
        /// Source of partner clients; a client is created when none exists for the node.
        /// </summary>
        private IPartnerClientsCache _partnerNodeClientFactory;
        private ComponentsModelMapper _mapper;

        public RemotePoolConfigurationProvider(
            string nodeId,
            IPartnerClientsCache partnerNodeClientFactoryFactory,
            ComponentsModelMapper mapper)
        {
            this.NodeId = nodeId;
            this._partnerNodeClientFactory = partnerNodeClientFactoryFactory;
            this._mapper = mapper;
        }

        public async Task<AvailabilityProfilesInfo> GetProfilesInfoAsync(IEnumerable<DtoPhysicalDiskIdentity> disks, ICommandContext context)
        {
            // Local disk identities are converted to the remote API model before sending.
            var mappedDisks = _mapper.MapItems<PhysicalDiskIdentity>(disks).ToArray();
            var client = _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, context.GetUserContext());

            var profilesInfo = await client.GetPoolsProfilesAsync(mappedDisks);

            // The response is mapped back so callers get the same type as from the local provider.
            return _mapper.Map<AvailabilityProfilesInfo>(profilesInfo);
        }

        public async Task<PoolAvailableConfiguration> GetPoolAvailableConfigurationsAsync(
            string nodeId, string poolId, ICommandContext context)
        {
            // The client is chosen by this provider's NodeId; the nodeId argument only goes into
            // the request body.
            var client = _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, context.GetUserContext());
            var poolIdentity = new PoolIdentity()
            {
                NodeId = nodeId,
                PoolId = poolId
            };

            var poolProfile = await client.GetPoolProfileBasedAvailableConfigurationsAsync(poolIdentity);

            return _mapper.Map<PoolAvailableConfiguration>(poolProfile);
        }
    }
}
