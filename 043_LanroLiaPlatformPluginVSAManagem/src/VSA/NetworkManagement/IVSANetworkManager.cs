/*
 * Declares node-level network operations: reading the node network and management adapter,
 * updating an adapter's settings within a command context, setting the hostname and querying RDMA
 * support asynchronously. It also inherits network events.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    internal interface IVSANetworkManager : LanroLia.Storage.Management.NetworkManagement.Interfaces.INetworkEvents
    {
        NodeNetwork GetNodeNetwork();
        DtoNetworkAdapter GetManagementAdapter();
        DtoNetworkAdapter UpdateNetworkAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings, ICommandContext context);
        void SetHostName(string hostName);
        Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync();
    }
}
