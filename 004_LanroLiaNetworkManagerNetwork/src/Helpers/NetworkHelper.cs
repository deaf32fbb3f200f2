/*
 * Builds a NetworkAdapterInfo from a .NET NetworkInterface by copying identity, speed, MAC and
 * mapped status, then filling IPv4 unicast, gateway and DNS lists filtered to non-loopback IPv4
 * addresses. The IP property reads run inside a try block, so a failure is logged and the adapter
 * is still returned with its basic fields and whatever was set before the throw.
 * IsValidNetworkInterface is a separate filter that rejects loopback interfaces and interfaces
 * without IPv4.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using System.Linq;
using LanroLia.NetworkManager.Network.Mapper;
using LanroLia.Common.Log;
using NLog;
using System.Runtime.InteropServices;

namespace LanroLia.NetworkManager.Network.Helpers
{
    internal static class NetworkHelper
    {
        private static readonly ILogger Logger = PlatformLogManager.GetDefaultLogger();

        public static NetworkAdapterInfo CreateAdapter(NetworkInterface netInterface)
        {
            var adapter = new NetworkAdapterInfo
            {
                Id = netInterface.Id,
                Name = netInterface.Name,
                Speed = netInterface.Speed,
                Description = netInterface.Description,
                PhysicalAddress = netInterface.GetPhysicalAddress(),
                Status = NetworkMapper.Convert(netInterface.OperationalStatus),
            };

            // If any step throws, for example GetIPv4Properties on an interface without IPv4, the
            // catch logs it and the adapter keeps the fields already set.
            try
            {
                var ipInterface = netInterface.GetIPProperties();

                var unicastAddresses = ipInterface.UnicastAddresses
                    .Where(i => IsValidAddress(i.Address))
                    .Select(NetworkMapper.Convert)
                    .ToArray();
                var gatewayAddresses = ipInterface.GatewayAddresses
                    .Where(i => IsValidAddress(i.Address))
                    .Select(i => i.Address)
                    .ToArray();
                var dnsAddresses = ipInterface.DnsAddresses
                    .Where(IsValidAddress)
                    .ToArray();

                adapter.IPv4Properties = new IPv4AdapterProperties
                {
                    UnicastAddresses = unicastAddresses,
                    GatewayAddresses = gatewayAddresses,
                    DnsAddresses = dnsAddresses
                };

                // Read after IPv4Properties is assigned, so a throw here still leaves the address
                // lists in place.
                adapter.Mtu = ipInterface.GetIPv4Properties().Mtu;
                // The DHCP flag is read only on Windows; elsewhere IsDhcpEnabled keeps its
                // default.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    adapter.IPv4Properties.IsDhcpEnabled = ipInterface.GetIPv4Properties().IsDhcpEnabled;
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to create adapter info, interfaceName: {netInterface.Name}, errorMessage: '{e.Message}'");
            }

            return adapter;
        }

        private static bool IsValidAddress(IPAddress ip) => ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip);

        public static bool IsValidNetworkInterface(NetworkInterface netInterface) => netInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback && netInterface.Supports(NetworkInterfaceComponent.IPv4);
    }
}
