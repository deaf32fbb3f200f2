/*
 * Declares one method that returns the management network adapter as a DtoNetworkAdapter.
 */
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Storage.Management.NetworkManagement.Interfaces
{
    public interface IHostNetworkProvider
    {
        DtoNetworkAdapter GetManagementAdapter();
    }
}
