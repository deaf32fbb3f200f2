namespace LanroLia.NetworkManager.Network.Utils
{
    /// <summary>
    /// An Ethernet device settings.
    /// </summary>
    internal sealed class EthtoolDevice
    {
        /// <summary>
        /// Gets or sets the port type.
        /// </summary>
        /// <value>
        /// The port type.
        /// </value>
        public NetworkAdapterPort Port { get; set; }

        /// <summary>
        /// Gets or sets the duplex mode.
        /// </summary>
        /// <value>
        /// The duplex mode.
        /// </value>
        public NetworkAdapterDuplexMode DuplexMode { get; set; }

        /// <summary>
        /// Gets or sets the supported link modes.
        /// </summary>
        /// <value>
        /// The supported link modes.
        /// </value>
        public string[] SupportedLinkModes { get; internal set; }

        /// <summary>
        /// Gets or sets the advertised link modes.
        /// </summary>
        /// <value>
        /// The advertised link modes.
        /// </value>
        public string[] AdvertisedLinkModes { get; internal set; }
    }
}
