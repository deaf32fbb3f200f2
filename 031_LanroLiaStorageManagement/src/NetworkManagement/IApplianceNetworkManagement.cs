/*
 * Network operations on one appliance: RDMA support, node network, management adapter, adapter
 * settings, host name and adapter roles.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement
{
    public interface IApplianceNetworkManagement
    {
        Task<IEnumerable<RdmaNodeSupportInfo>> GetRdmaSupportAsync();
        Task<NodeNetwork> GetNodeNetworkAsync();
        Task<DtoNetworkAdapter> GetManagementAdapter();
        Task ChangeNodeNetworkAdapterSettingsAsync(NodeNetworkAdapterSettings settings, ICommandContext context);
        /// <summary>
        /// The spelling ChangeHostNetwokrSettings is part of the contract, so implementers must
        /// match it exactly.
        /// </summary>
        void ChangeHostNetwokrSettings(string newHostName, ICommandContext context);
        /// <summary>
        /// Synchronous and without a command context, unlike ChangeNodeNetworkAdapterSettingsAsync.
        /// </summary>
        void ChangeAdapterRole(string adapterId, DtoNetworkAdapterRoleType role);
    }
}
