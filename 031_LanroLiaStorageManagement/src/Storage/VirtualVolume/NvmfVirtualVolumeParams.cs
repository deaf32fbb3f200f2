namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// A simple NVMe-oF virtual volume: one logical volume exposed on one node.
    /// </summary>
    public partial class NvmfVirtualVolumeCreationParams
    {
        public string Name { get; set; }
        public string TargetName { get; set; }
        public string VolumeId { get; set; }
        public TransportType Transport { get; set; }
        public VirtualVolumeNode NodeConfig { get; set; }
    }

    /// <summary>
    /// An HA NVMe-oF virtual volume: the first node is the local one, the second its partner.
    /// </summary>
    public partial class HaNvmfVirtualVolumeCreationParams
    {
        public string Name { get; set; }
        public string TargetName { get; set; }
        public TransportType TransportType { get; set; }
        public NvmfHaPartnerConfig[] Nodes { get; set; }
    }

    /// <summary>
    /// The partner side of an HA NVMe-oF volume, created on the partner node.
    /// </summary>
    public partial class NvmfHaDeviceCreationParams
    {
        public string SerialNumber { get; set; }
        public string BDevAioName { get; set; }
        public string HaDeviceName { get; set; }
        public int LocalHaNodeId { get; set; }
        public int PartnerHaNodeId { get; set; }
        public NvmfHaDeviceIdentity DeviceIdentity { get; set; }
        public HaNvmfPartnerCreationConfig LocalCreationConfig { get; set; }
        public HaNvmfPartnerCreationConfig PartnerCreationConfig { get; set; }
    }

    public partial class NvmfHaPartnerDeletionParams
    {
        public string Nqn { get; set; }
    }
}
