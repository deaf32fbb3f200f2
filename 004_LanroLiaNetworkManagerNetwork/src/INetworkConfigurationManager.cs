/*
 * Declares the internal contract for reading and setting the host name and for listing, fetching
 * and updating network adapters by ID.
 */
using System.Collections.Generic;

namespace LanroLia.NetworkManager.Network
{
    interface INetworkConfigurationManager
    {
        string GetHostName();

        void SetHostName(string hostName);

        List<NetworkAdapterInfo> GetNetworkAdapters();

        NetworkAdapterInfo GetNetworkAdapter(string adapterId);

        void UpdateNetworkAdapterSettings(string adapterId, NetworkAdapterSettings settings);
    }
}
