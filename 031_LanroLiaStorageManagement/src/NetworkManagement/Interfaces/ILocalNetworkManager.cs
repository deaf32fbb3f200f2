/*
 * Defines the node-level network contract: reading the host name and node networks, getting the
 * management adapter, changing adapter settings and roles, setting the host name and
 * asynchronously reporting RDMA support. Because it extends INetworkEvents, every implementer also
 * exposes HostnameChanged.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.NetworkManagement.Interfaces
{
    public interface ILocalNetworkManager : INetworkEvents
    {
        string Hostname { get; }
        LocalNetworks GetNodeNetwork();
        DtoNetworkAdapter GetManagementAdapter();
        DtoNetworkAdapter ChangeNetworkAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings, ICommandContext context);
        void ChangeAdapterRole(string adapterId, DtoNetworkAdapterRoleType role);
        void SetHostName(string hostName);
        Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync();
    }
}
