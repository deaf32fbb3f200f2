using LanroLia.Storage.Management.Storage.VirtualVolume;

namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// An HA channel of a partner node with the adapter it runs over.
    /// </summary>
    public class ExtendedHaChannelConfig
    {
        public HaChannelType Type { get; set; }
        public TransportType TransportType { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string AdapterName { get; set; }
        public string Mask { get; set; }
        public int Mtu { get; set; }
        public string NodeId { get; set; }
    }
}
