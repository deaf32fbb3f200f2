using System.Collections.Generic;

namespace LanroLia.NetworkManager.Network
{
    /// <summary>
    /// Interface for Network info managing.
    /// App layer should use this interface to get the network information and manage the
    /// network settings.
    /// </summary>
    public interface INetworkManager
    {
        /// <summary>
        /// Gets or sets the host name of the current host.
        /// </summary>
        string HostName { get; set; }

        /// <summary>
        /// Gets the number of the network adapters currently registered on this node.
        /// </summary>
        int AdaptersCount { get; }

        /// <summary>
        /// Gets the first network adapter.
        /// </summary>
        NetworkAdapterInfo FirstAdapter { get; }

        /// <summary>
        /// Returns a list of currently installed/recognized network adapters.
        /// </summary>
        /// <returns>List of network adapters on this host.</returns>
        List<NetworkAdapterInfo> GetNetworkAdapters();

        /// <summary>
        /// Gets the network adapter with the specified ID.
        /// </summary>
        /// <param name="adapterId">Id of the adapter to get</param>
        NetworkAdapterInfo GetNetworkAdapter(string adapterId);

        /// <summary>
        /// Updates the network adapter settings.
        /// </summary>
        /// <param name="adapterId">Id of the network adapter</param>
        /// <param name="settings">new network settings info</param>
        void UpdateNetworkAdapterSettings(string adapterId, NetworkAdapterSettings settings);

        /// <summary>
        /// Refreshes network info.
        /// </summary>
        void Refresh();
    }
}
