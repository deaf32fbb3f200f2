/*
 * Wraps DNS lookups, queries of the local network interfaces and checks on host, port and IP
 * address input in static helpers. Most address helpers keep only IPv4 unicast addresses that are
 * not loopback. GetIpInterfaces feeds GetIPAddresses(IEnumerable), and together they give the same
 * list as the parameterless GetIPAddresses. A lookup that hits a SocketException falls back to the
 * input or to false instead of throwing. No state is shared, so the calls can come in any order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Utils
{
    public static class NetHelper
    {
        /// <summary>
        /// Does a reverse DNS lookup and returns the resolved host name. On a SocketException it
        /// returns the address text, so the caller still gets something printable; other exceptions
        /// propagate.
        /// </summary>
        public static string GetHostNameByAddress(IPAddress hostAddress)
        {
            try
            {
                return Dns.GetHostEntry(hostAddress).HostName;
            }
            catch (SocketException)
            {

            }
            return hostAddress.ToString();
        }

        /// <summary>
        /// The string may be a host name or an address literal. When resolution fails with a
        /// SocketException, the input comes back unchanged.
        /// </summary>
        public static string GetHostNameByAddress(string hostAddress)
        {
            try
            {
                return Dns.GetHostEntry(hostAddress).HostName;
            }
            catch (SocketException)
            {

            }
            return hostAddress;
        }

        /// <summary>
        /// Returns the first IPv4 address on the interface that is not loopback, or null when there
        /// is none.
        /// </summary>
        public static IPAddress GetIpFromUnicastAddresses(NetworkInterface netInterface)
        {
            return netInterface.GetIPProperties().UnicastAddresses
                              .Where(ip => !IPAddress.IsLoopback(ip.Address) &&
                                            ip.Address.AddressFamily == AddressFamily.InterNetwork)
                              .Select(i => i.Address).FirstOrDefault();
        }

        /// <summary>
        /// Yields one entry for each interface that is Up. The entry is null when such an interface
        /// has no IPv4 address that is not loopback. Select runs lazily, so IP properties are read
        /// only when the result is enumerated.
        /// </summary>
        public static IEnumerable<IPAddress> GetIpsForNetworkAdapters()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(ad => ad.OperationalStatus == OperationalStatus.Up)
                      .Select(adU => GetIpFromUnicastAddresses(adU));
        }
        /// <summary>
        /// Collects the IPv4 addresses that are not loopback, as text, from every interface
        /// whatever its operational status.
        /// </summary>
        public static List<string> GetIPAddresses()
        {
            var IPAddresses = new List<String>();
            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (IPAddressInformation addrInfo in netInterface.GetIPProperties().UnicastAddresses)
                {
                    if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(addrInfo.Address))
                    {
                        IPAddresses.Add(addrInfo.Address.ToString());
                    }
                }
            }

            return IPAddresses;
        }

        /// <summary>
        /// Snapshots the IP configuration of every interface, including interfaces that are down,
        /// so it can be filtered later by GetIPAddresses(IEnumerable) or GetDefaultGateway.
        /// </summary>
        public static List<IPInterfaceProperties> GetIpInterfaces()
        {
            List<IPInterfaceProperties> ipInterfaces = new List<IPInterfaceProperties>();

            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
            {

                // Read the IP configuration for each network.  
                IPInterfaceProperties properties = netInterface.GetIPProperties();

                ipInterfaces.Add(properties);
            }
            return ipInterfaces;
        }

        /// <summary>
        /// Applies the same filter as the parameterless overload (IPv4 only, no loopback) to
        /// properties already fetched; an empty input gives an empty list.
        /// </summary>
        public static List<string> GetIPAddresses(IEnumerable<IPInterfaceProperties> ipInterfaces)
        {
            var IPAddresses = new List<String>();
            foreach (IPInterfaceProperties properties in ipInterfaces)
            {
                foreach (IPAddressInformation addrInfo in properties.UnicastAddresses)
                {
                    if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(addrInfo.Address))
                    {
                        IPAddresses.Add(addrInfo.Address.ToString());
                    }
                }
            }
            return IPAddresses;
        }

        public static GatewayIPAddressInformation GetDefaultGateway(IPInterfaceProperties properties)
        {
            if (properties == null)
            {
                return null;
            }

            // Picks the first IPv4 gateway; null when there is none.
            return properties.GatewayAddresses
                              .FirstOrDefault(p => p.Address.AddressFamily ==
                              System.Net.Sockets.AddressFamily.InterNetwork);
        }

        /// <summary>
        /// Any failure, from DNS or elsewhere, counts as not found. The null check covers only a
        /// lookup that returns no entry.
        /// </summary>
        public static bool IsHostInDns(string hostName)
        {
            try
            {
                if (Dns.GetHostEntry(hostName) == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts 0 through 65535. With default styles, int.TryParse allows surrounding whitespace
        /// and a sign, so " 80" passes, "-1" and "65536" fail the range check, and "8o" fails the
        /// parse.
        /// </summary>
        public static bool IsPortNumberValid(string portNumberStr)
        {
            if (string.IsNullOrEmpty(portNumberStr))
            {
                return false;
            }

            int portNumberInt;
            if (!int.TryParse(portNumberStr, out portNumberInt))
            {
                return false;
            }

            return portNumberInt >= 0 && portNumberInt <= 65535;
        }

        /// <summary>
        /// Only checks that IPAddress.TryParse succeeds, so IPv6 text is accepted as well as IPv4.
        /// </summary>
        public static bool IsIpAddressValid(string ipAddressStr)
        {
            if (string.IsNullOrEmpty(ipAddressStr))
            {
                return false;
            }

            IPAddress ipAddressInt;
            return IPAddress.TryParse(ipAddressStr, out ipAddressInt);
        }

        /// <summary>
        /// The IPv4 unicast addresses of the network interface with the given name; empty when there is none.
        /// </summary>
        public static IPAddress[] GetIpAddresses(string interfaceName)
        {
            // The name must match exactly. Unlike the other helpers, this one keeps loopback
            // addresses.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.Name == interfaceName)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                .ToArray();
        }

        /// <summary>
        /// The hardware address of the network interface with the given name; null when there is none.
        /// </summary>
        public static PhysicalAddress GetMacAddress(string interfaceName)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.Name == interfaceName)?
                .GetPhysicalAddress();
        }
    }
}
