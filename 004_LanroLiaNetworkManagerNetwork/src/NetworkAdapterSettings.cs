/*
 * Changes a caller requests for one adapter. Name selects the interface whose stanza is rewritten
 * and restarted.
 */
namespace LanroLia.NetworkManager.Network
{
	public sealed class NetworkAdapterSettings
	{
		public string Name { get; set; }

		public bool? IsEnabled { get; set; }

		public bool? Autoconnect { get; set; }

		public int? Mtu { get; set; }

		public IPv4AdapterSettings IPv4Settings { get; set; }

		public string Description { get; set; }
	}
}
