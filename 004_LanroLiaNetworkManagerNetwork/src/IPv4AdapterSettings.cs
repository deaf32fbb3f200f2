/*
 * Requested IPv4 configuration. BuildNetworkConfiguration writes static lines from it unless
 * IsDhcpEnabled is true.
 */
using System.Net;

namespace LanroLia.NetworkManager.Network
{
	public sealed class IPv4AdapterSettings
	{
		public bool? IsDhcpEnabled { get; set; }

		public IPAddress IpAddress { get; set; }

		public IPAddress SubnetMask { get; set; }

		public IPAddress Gateway { get; set; }

		public IPAddress[] DnsServers { get; set; }
	}
}
