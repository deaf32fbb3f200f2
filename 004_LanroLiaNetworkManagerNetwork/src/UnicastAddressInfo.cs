/*
 * One IPv4 address with its mask and prefix length, which only this assembly can set.
 */
using System.Net;

namespace LanroLia.NetworkManager.Network
{
	public sealed class UnicastAddressInfo
	{
		public IPAddress Address { get; internal set; }

		public IPAddress SubnetMask { get; internal set; }

		public int PrefixLength { get; internal set; }
	}
}
