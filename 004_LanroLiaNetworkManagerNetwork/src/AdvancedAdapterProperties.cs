/*
 * Port, duplex and link-mode details of an adapter, which only this assembly can set.
 */
namespace LanroLia.NetworkManager.Network
{
	public sealed class AdvancedAdapterProperties
	{
		public NetworkAdapterPort Port { get; internal set; }

		public NetworkAdapterDuplexMode DuplexMode { get; internal set; }

		public string[] SupportedLinkModes { get; internal set; }

		public string[] AdvertisedLinkModes { get; internal set; }
	}
}
