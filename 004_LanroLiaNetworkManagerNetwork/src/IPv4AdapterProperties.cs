/*
 * IPv4 state reported for an adapter. ParseConfiguration fills only the parts it finds in the
 * interfaces files and leaves the rest null.
 */
using System.Net;

namespace LanroLia.NetworkManager.Network
{
	public sealed class IPv4AdapterProperties
	{
		public bool? IsDhcpEnabled { get; internal set; }

		public UnicastAddressInfo[] UnicastAddresses { get; internal set; }

		public IPAddress[] GatewayAddresses { get; internal set; }

		public IPAddress[] DnsAddresses { get; internal set; }

		public string[] DnsSearchServers { get; internal set; }
	}
}
