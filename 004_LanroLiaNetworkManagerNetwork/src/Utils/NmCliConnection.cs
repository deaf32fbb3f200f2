/*
 * Holds one connection profile as parsed by Nmcli; a default instance has null name and arrays and
 * Autoconnect false.
 */
using System.Net;

namespace LanroLia.NetworkManager.Network.Utils
{
    internal sealed class NmcliConnection
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public NmcliConnectionMethod Method { get; set; }
        public UnicastAddressInfo[] UnicastAddresses { get; set; }
        public IPAddress[] GatewayAddresses { get; set; }
        public IPAddress[] DnsAddresses { get; set; }
        public bool Autoconnect { get; set; }
    }
}
