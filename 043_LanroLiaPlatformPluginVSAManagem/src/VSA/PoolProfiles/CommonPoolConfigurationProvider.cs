using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Answers for the local node and every partner node by handing each query to the provider of
    /// the node it names; a query that names no node goes to the local node.
    /// </summary>
    internal class CommonPoolConfigurationProvider : IPoolConfigurationProvider
    {
        private readonly IReadOnlyCollection<INodePoolConfigurationProvider> _nodeProviders;

        private readonly string _localNodeId;

        public CommonPoolConfigurationProvider(IEnumerable<INodePoolConfigurationProvider> nodeProviders, string localNodeId)
        {
            _nodeProviders = nodeProviders.ToList();
            _localNodeId = localNodeId;
        }

        public Task<AvailabilityProfilesInfo> GetProfilesInfoAsync(IEnumerable<DtoPhysicalDiskIdentity> disks, ICommandContext context)
            => GetNodeProvider(disks.FirstOrDefault()?.NodeId).GetProfilesInfoAsync(disks, context);

        public Task<PoolAvailableConfiguration> GetPoolAvailableConfigurationsAsync(string nodeId, string poolId, ICommandContext context)
            => GetNodeProvider(nodeId).GetPoolAvailableConfigurationsAsync(nodeId, poolId, context);

        private INodePoolConfigurationProvider GetNodeProvider(string nodeId)
        {
            var id = string.IsNullOrEmpty(nodeId) ? _localNodeId : nodeId;
            return _nodeProviders.FirstOrDefault(p => p.NodeId == id)
                ?? throw new ArgumentException(Error.ERR_MSG_NODE_NOT_FOUND);
        }
    }
}
