/*
 * Declares node network queries and changes: a node's adapters, the management adapter's settings,
 * RDMA support per node, and adapter setting changes across nodes returned as an asynchronous
 * result.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Network
{
    public interface INodeNetworkServiceProvider
    {
        IEnumerable<NetworkAdapter> GetNodeNetwork(string nodeId);
        /// <summary>
        /// Takes no node id, unlike the other queries here.
        /// </summary>
        HostNetworkSettingsModel GetManagementAdapter();
        AsyncOperationResult ChangeNodesNetworkAdapterSettings(NodesNetworkAdapterSettings settings);
        IEnumerable<RdmaSupportInfo> GetRdmaSupport(string nodeId);

    }
}
