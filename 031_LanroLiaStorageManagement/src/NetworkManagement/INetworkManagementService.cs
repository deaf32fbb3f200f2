/*
 * Network service across hosts.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement
{
    public interface INetworkManagementService
    {
        /// <summary>
        /// The read members are addressed by host or node id and return collections.
        /// </summary>
        Task<IEnumerable<NodeNetwork>> GetStorageNetworkAsync(string hostId);
        Task<IEnumerable<DtoNetworkAdapter>> GetAdaptersAsync(string hostId);
        Task<IEnumerable<RdmaNodeSupportInfo>> GetRdmaSupportAsync(string nodeId);
        /// <summary>
        /// GetManagementAdapter takes no id.
        /// </summary>
        Task<DtoNetworkAdapter> GetManagementAdapter();
        /// <summary>
        /// Adapter changes apply to several nodes at once through NodesNetworkAdapterSettings.
        /// </summary>
        Task ChangeNodesNetworkAdapterSettingsAsync(NodesNetworkAdapterSettings settings, ICommandContext context);
        /// <summary>
        /// The host name change is synchronous.
        /// </summary>
        void ChangeHostNetworkSettings(string newHostName, ICommandContext context);
    }
}
