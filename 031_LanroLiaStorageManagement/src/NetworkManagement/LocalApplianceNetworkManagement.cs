/*
 * Serves one node's network requests from the local network manager and stamps results with the
 * node id given at construction. Most local manager calls are synchronous and their results are
 * wrapped in completed tasks; only the RDMA query is awaited.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.NetworkManagement.Interfaces;
using LanroLia.Storage.Management.NetworkManagement.RDMA;

namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// The network operations of the local appliance, served by the local network manager.
    /// </summary>
    public class LocalApplianceNetworkManagement : IApplianceNetworkManagement
    {
        private readonly string _nodeId;
        private readonly Interfaces.ILocalNetworkManager _localNetworkManager;

        public LocalApplianceNetworkManagement(string nodeId, Interfaces.ILocalNetworkManager localNetworkManager)
        {
            _nodeId = nodeId;
            _localNetworkManager = localNetworkManager;
        }

        public async Task<IEnumerable<RdmaNodeSupportInfo>> GetRdmaSupportAsync()
        {
            // Each adapter's RDMA support is copied into a new record tagged with this node's id;
            // ToList materialises the result once.
            return (await _localNetworkManager.GetRdmaSupportAsync())
                .Select(p => new RdmaNodeSupportInfo { AdapterName = p.AdapterName, RdmaSupport = p.RdmaSupport, NodeId = _nodeId })
                .ToList();
        }

        public Task<NodeNetwork> GetNodeNetworkAsync()
        {
            var network = _localNetworkManager.GetNodeNetwork();
            // The local network carries no id of its own, so the node id is added here.
            return Task.FromResult(new NodeNetwork { Id = _nodeId, Name = network.Name, Status = network.Status, Adapters = network.Adapters });
        }

        public Task<DtoNetworkAdapter> GetManagementAdapter()
        {
            return Task.FromResult(_localNetworkManager.GetManagementAdapter());
        }

        public Task ChangeNodeNetworkAdapterSettingsAsync(NodeNetworkAdapterSettings settings, ICommandContext context)
        {
            // Each setting names the adapter it changes.
            foreach (var adapterSettings in settings.AdapterSettings)
                _localNetworkManager.ChangeNetworkAdapterSettings(adapterSettings.Name, adapterSettings, context);
            return Task.CompletedTask;
        }

        public void ChangeHostNetwokrSettings(string newHostName, ICommandContext context)
        {
            _localNetworkManager.SetHostName(newHostName);
        }

        public void ChangeAdapterRole(string adapterId, DtoNetworkAdapterRoleType role)
        {
            _localNetworkManager.ChangeAdapterRole(adapterId, role);
        }
    }
}
