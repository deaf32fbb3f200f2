/*
 * Declares access to the node's network adapters: listing them, looking one up by id, getting the
 * management adapter, setting a role, changing settings and RefreshData.
 */
using LanroLia.Common.DTO.Appliance.Network;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.NetworkManagement.Interfaces
{
    public interface INetworkAdapterProvider
    {
        List<DtoNetworkAdapter> GetAdapters();

        DtoNetworkAdapter GetAdapter(string adapterId);

        DtoNetworkAdapter GetManagementAdapter();

        void SetAdapterRole(string adapterId, DtoNetworkAdapterRoleType role);

        /// <summary>
        /// Unlike ILocalNetworkManager.ChangeNetworkAdapterSettings, this returns nothing and takes
        /// no command context.
        /// </summary>
        void ChangeNetworkAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings);

        void RefreshData();
    }
}
