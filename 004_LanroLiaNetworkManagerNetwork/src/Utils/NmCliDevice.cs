/*
 * Holds one nmcli device with its connection profile, and picks addresses from the profile first,
 * falling back to the device's reported values and then to empty arrays.
 */
using System;
using System.Net;

namespace LanroLia.NetworkManager.Network.Utils
{
    internal sealed class NmcliDevice
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public int? Mtu { get; set; }
        public NmcliDeviceState State { get; set; }
        public NmcliConnection Connection { get; set; }

        public UnicastAddressInfo[] UnicastAddresses { get; set; }
        public IPAddress[] GatewayAddresses { get; set; }
        public IPAddress[] DnsAddresses { get; set; }

        /// <summary>
        /// Only Activated counts as enabled; intermediate states such as IPConfig do not.
        /// </summary>
        public bool IsEnabled => State == NmcliDeviceState.Activated;
        public bool IsLoopback => Name == "lo" || Type == "loopback";
        /// <summary>
        /// Reads through Connection, which Nmcli.GetDevice always sets, possibly to an empty
        /// profile.
        /// </summary>
        public bool Autoconnect => Connection.Autoconnect;

        public UnicastAddressInfo[] GetUnicastAddresses()
        {
            // An empty profile list counts as absent, so a profile with no stored address yields
            // the addresses the device reports.
            return Connection.UnicastAddresses?.Length > 0
                ? Connection.UnicastAddresses
                : UnicastAddresses ?? Array.Empty<UnicastAddressInfo>();
        }

        public IPAddress[] GetGatewayAddresses()
        {
            return Connection.GatewayAddresses?.Length > 0
                ? Connection.GatewayAddresses
                : GatewayAddresses ?? Array.Empty<IPAddress>();
        }

        public IPAddress[] GetDnsAddresses()
        {
            return Connection.DnsAddresses?.Length > 0
                ? Connection.DnsAddresses
                : DnsAddresses ?? Array.Empty<IPAddress>();
        }
    }
    
}
