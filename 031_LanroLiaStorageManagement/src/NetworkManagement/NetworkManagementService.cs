/*
 * Routes network requests to storage appliances by node id through the appliance provider: an
 * empty id means the local appliance and an unknown id throws ArgumentException. Multi-node reads
 * and changes go node by node and await each one before the next.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using LanroLia.Storage.Management.Storage.Services.Interfaces;

namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// Node network operations addressed by node id, each served by that node's appliance; calls
    /// without a node id go to the local appliance.
    /// </summary>
    public class NetworkManagementService : INetworkManagementService
    {
        private readonly IApplianceProvider _applianceProvider;

        public NetworkManagementService(IApplianceProvider applianceProvider)
        {
            _applianceProvider = applianceProvider;
        }

        /// <summary>
        /// The networks of the node with that id, or of every node when no id is given.
        /// </summary>
        public async Task<IEnumerable<NodeNetwork>> GetStorageNetworkAsync(string hostId)
        {
            var appliances = string.IsNullOrEmpty(hostId)
                ? _applianceProvider.StorageAppliances.Values
                : new[] { GetAppliance(hostId) };
            var networks = new List<NodeNetwork>();
            // Appliances are queried one at a time, so a failing node ends the call without the
            // networks of the nodes after it.
            foreach (var appliance in appliances)
                networks.Add(await appliance.GetNodeNetworkAsync());
            return networks;
        }

        public async Task<IEnumerable<DtoNetworkAdapter>> GetAdaptersAsync(string hostId)
        {
            // Adapters come from the node's full network reading; an empty id reads the local
            // node.
            return (await GetAppliance(hostId).GetNodeNetworkAsync()).Adapters;
        }

        public Task<IEnumerable<RdmaNodeSupportInfo>> GetRdmaSupportAsync(string nodeId)
        {
            return GetAppliance(nodeId).GetRdmaSupportAsync();
        }

        public Task<DtoNetworkAdapter> GetManagementAdapter()
        {
            // The management adapter is read only from the local appliance, never from another
            // node.
            return _applianceProvider.LocalStorageAppliance.GetManagementAdapter();
        }

        public async Task ChangeNodesNetworkAdapterSettingsAsync(NodesNetworkAdapterSettings settings, ICommandContext context)
        {
            // Nodes are changed in order; a failure stops the loop, leaving later nodes unchanged
            // while earlier changes stay applied.
            foreach (var nodeSettings in settings.NodeNetworkAdapterSettings)
                await GetAppliance(nodeSettings.NodeId).ChangeNodeNetworkAdapterSettingsAsync(nodeSettings, context);
        }

        public void ChangeHostNetworkSettings(string newHostName, ICommandContext context)
        {
            // Host name changes always go to the local appliance.
            _applianceProvider.LocalStorageAppliance.ChangeHostNetwokrSettings(newHostName, context);
        }

        private IStorageAppliance GetAppliance(string nodeId)
        {
            if (string.IsNullOrEmpty(nodeId))
                return _applianceProvider.LocalStorageAppliance;
            return _applianceProvider.StorageAppliances.TryGetValue(nodeId, out var appliance)
                ? appliance
                : throw new ArgumentException($"Node '{nodeId}' not found");
        }
    }
}
