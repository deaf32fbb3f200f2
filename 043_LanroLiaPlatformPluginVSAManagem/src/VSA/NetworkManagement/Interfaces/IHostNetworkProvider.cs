using System.Collections.Generic;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.DefaultSettingsProvider;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.Interfaces
{
    /// <summary>
    /// A narrow contract for callers that only need the management adapter.
    /// </summary>
    public interface IHostNetworkProvider
    {
        /// <summary>
        /// Returns management network adapter
        /// </summary>
        DtoNetworkAdapter GetManagementAdapter();
    }
    /// <summary>
    /// Full adapter access. Results may come from a cache, so call RefreshData to see changes made
    /// outside this provider.
    /// </summary>
    public interface INetworkAdapterProvider
    {
        /// <summary>
        /// Gets a list of network adapters.
        /// </summary>
        List<DtoNetworkAdapter> GetAdapters();

        /// <summary>
        /// Gets the network adapter.
        /// </summary>
        /// <param name="adapterId">The adapter identifier.</param>
        DtoNetworkAdapter GetAdapter(string adapterId);

        /// <summary>
        /// Returns management network adapter.
        /// </summary>
        DtoNetworkAdapter GetManagementAdapter();

        /// <summary>
        /// Sets the network adapter role.
        /// </summary>
        /// <param name="adapterId">The adapter identifier.</param>
        /// <param name="role">The role.</param>
        void SetAdapterRole(string adapterId, DtoNetworkAdapterRoleType role);

        /// <summary>
        /// Sets the network adapter addressing mode.
        /// </summary>
        /// <param name="adapterId">The adapter identifier.</param>
        /// <param name="settings">The settings.</param>
        void ChangeNetworkAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings);

        /// <summary>
        /// Refresh data in the providers cache
        /// </summary>
        void RefreshData();
    }
}
