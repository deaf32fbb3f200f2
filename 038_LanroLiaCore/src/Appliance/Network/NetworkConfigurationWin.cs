/*
 * Windows variant that reads the network settings once at construction and keeps them unchanged
 * afterwards. It lists the IPv4 addresses of all interfaces and picks one as the appliance
 * settings by a fixed priority, falling back to a loopback placeholder when none exist. Update and
 * ShareFolder throw NotImplementedException, so only ApplianceSettings can be used on Windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using LanroLia.Common.Appliance;

namespace LanroLia.Core.Appliance.Network
{
    internal class NetworkConfigurationWin: INetworkConfiguration
    {
        #region Constructors ---------------------------------------------------------
        public NetworkConfigurationWin()
        {
            Initialize();
        }
        #endregion ------------------- END OF SECTION -------- Constructors --------

        #region Private Data Members ---------------------------------------------------
        /// <summary>
        /// Chosen entry, returned by ApplianceSettings; assigned once in Initialize.
        /// </summary>
        private NetworkSettings _defaultNetworkProperties;
        /// <summary>
        /// Interface properties captured at construction and not refreshed.
        /// </summary>
        private IEnumerable<IPInterfaceProperties> _ipInterfaceProperties;
        /// <summary>
        /// One entry per IPv4 address found in those interfaces.
        /// </summary>
        private IEnumerable<NetworkSettings> _networksProperties;
        #endregion ------------------- END OF SECTION -------- Private Data Members --------

        #region Private Functions ---------------------------------------------
        /// <summary>
        /// The three steps depend on each other in this order: interfaces, then their addresses,
        /// then the chosen entry.
        /// </summary>
        private void Initialize()
        {
            _ipInterfaceProperties = GetIPInterfaces();
            _networksProperties = GetNetworksProperties(_ipInterfaceProperties);
            _defaultNetworkProperties = GetSuitableNetworkProperties(_networksProperties);
        }
        #endregion ------------------- END OF SECTION -------- Private Functions ---------------------------------------------

        #region Public Functions -----------------------------------------------------
        /// <summary>
        /// Returns the value chosen at construction, so later address changes are not reflected.
        /// </summary>
        public NetworkSettings ApplianceSettings => _defaultNetworkProperties;

        public void Update(NetworkSettings networkSettings)
        {
            throw new NotImplementedException();
        }
        
        #endregion ------------------- END OF SECTION -------------- Public Functions ---------------

        private List<IPInterfaceProperties> GetIPInterfaces()
        {
            List<IPInterfaceProperties> ipInterfaces = LanroLia.Utils.NetHelper.GetIpInterfaces();
            return ipInterfaces;
        }

        private List<string> GetIpAddresses(IEnumerable<IPInterfaceProperties> ipInterfaces)
        {
            List<string> ipAddress = LanroLia.Utils.NetHelper.GetIPAddresses(ipInterfaces);
            return ipAddress;
        }

        private NetworkSettings GetSuitableNetworkProperties(IEnumerable<NetworkSettings> networksProperties)
        {

            if (networksProperties == null || !networksProperties.Any())
            {
                // With no IPv4 addresses at all, a loopback entry with placeholder values is
                // returned, so callers never get null here.
                return new NetworkSettings("host", "127.0.0.1", "255.255.255.0", "127.0.0.1", "");
            }

            var properties = networksProperties.Where(entry => entry.IpAddress.StartsWith("192.168.")).FirstOrDefault();
            
            if (properties == null)
            {
                // The null check is needed because gateway is null for interfaces without an IPv4
                // gateway.
                properties = networksProperties.Where(entry => entry.DefaultGateway != null && entry.DefaultGateway.StartsWith("172.16.")).FirstOrDefault();
            }

            if (properties == null)
            {
                properties = networksProperties.FirstOrDefault();
            }
            
            return properties;
        }

        /// <summary>
        /// Produces one entry per non-loopback IPv4 unicast address, with the interface's first
        /// IPv4 gateway and DNS; addresses on one interface share both.
        /// </summary>
        private List<NetworkSettings> GetNetworksProperties(IEnumerable<IPInterfaceProperties> ipInterfaces)
        {
            List<NetworkSettings> networkProperties = new List<NetworkSettings>();
            foreach (IPInterfaceProperties ipProperties in ipInterfaces)
            {
                foreach (UnicastIPAddressInformation ua in ipProperties.UnicastAddresses)
                {
                    if (ua.Address.AddressFamily != AddressFamily.InterNetwork)
                        continue;

                    if (IPAddress.IsLoopback(ua.Address))
                        continue;

                    if (ua?.Address == null)
                        continue;

                    var ip =ua.Address.ToString();
                    var gateway = GetDefaultGateway(ipProperties)?.Address?.ToString();
                    var dns = GetDefaultDns(ipProperties);
                    var netMask = ua.IPv4Mask.ToString();
                    networkProperties.Add(new NetworkSettings("host name", ip, netMask, gateway, dns));
                }

            }
            return networkProperties;
        }

        private GatewayIPAddressInformation GetDefaultGateway(IPInterfaceProperties properties) => 
            properties?.GatewayAddresses?.FirstOrDefault(p => p.Address.AddressFamily == AddressFamily.InterNetwork);

        /// <summary>
        /// Returns an empty string only for a null argument; an interface with no IPv4 DNS server
        /// yields null.
        /// </summary>
        private string GetDefaultDns(IPInterfaceProperties properties)
        {
            if (properties == null)
            {
                return "";
            }

            return properties?.DnsAddresses?.FirstOrDefault(p => p.AddressFamily == AddressFamily.InterNetwork)?.ToString();
        }

        public void ShareFolder(string shareName, string folderPath, string username, string password)
        {
            throw new NotImplementedException();
        }
    }

}
