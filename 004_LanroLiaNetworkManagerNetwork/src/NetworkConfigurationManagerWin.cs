/*
 * Reads the host name and network adapters on Windows through .NET networking APIs, while both
 * write operations throw PlatformNotSupportedException. Listing and lookup share one path:
 * enumerate interfaces, keep those NetworkHelper.IsValidNetworkInterface accepts, and convert each
 * with NetworkHelper.CreateAdapter.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using LanroLia.NetworkManager.Network.Helpers;

namespace LanroLia.NetworkManager.Network;

/// <summary>
/// Manages network configuration on Windows systems using .NET APIs.
/// </summary>
internal sealed class NetworkConfigurationManagerWin : INetworkConfigurationManager
{
    /// <inheritdoc />
    public string GetHostName()
    {
        return Dns.GetHostName();
    }

    /// <inheritdoc />
    public void SetHostName(string hostName)
    {
        // Always throws, so callers on Windows must avoid or catch this call.
        throw new PlatformNotSupportedException();
    }

    /// <inheritdoc />
    public System.Collections.Generic.List<NetworkAdapterInfo> GetNetworkAdapters()
    {
        // Enumerates interfaces again on each call, so the list reflects the current system state.
        return NetworkInterface.GetAllNetworkInterfaces()
            .Where(NetworkHelper.IsValidNetworkInterface)
            .Select(NetworkHelper.CreateAdapter)
            .ToList();
    }

    /// <inheritdoc />
    public NetworkAdapterInfo? GetNetworkAdapter(string adapterId)
    {
        // The validity filter runs before the id match, so an id belonging to a rejected interface
        // returns null.
        NetworkInterface? networkInterface = NetworkInterface.GetAllNetworkInterfaces()
            .Where(NetworkHelper.IsValidNetworkInterface)
            .FirstOrDefault(i => i.Id == adapterId);

        return networkInterface is not null
            ? NetworkHelper.CreateAdapter(networkInterface)
            : null;
    }

    /// <inheritdoc />
    public void UpdateNetworkAdapterSettings(string adapterId, NetworkAdapterSettings settings)
    {
        // Always throws without reading the settings.
        throw new PlatformNotSupportedException();
    }
}
