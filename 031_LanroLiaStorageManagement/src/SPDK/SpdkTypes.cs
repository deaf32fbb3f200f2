namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// An NVMe-oF subsystem of the SPDK target exposing one logical volume.
    /// </summary>
    public class SpdkVirtualVolume
    {
        public string Name { get; set; }
        public string VolumeNqn { get; set; }
        public string LogicalVolumeName { get; set; }
        public string Ip { get; set; }
        public int? Port { get; set; }
    }

    /// <summary>
    /// An NVMe-oF subsystem whose namespace is an HA device mirrored with partner nodes.
    /// </summary>
    public class SpdkHaVirtualVolume : SpdkVirtualVolume
    {
        public string SerialNumber { get; set; }
        public string HaDeviceName { get; set; }
        public long SizeBytes { get; set; }
    }

    /// <summary>
    /// A logical volume of an SPDK pool (lvol bdev of an lvstore).
    /// </summary>
    public class SpdkVolume
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PoolId { get; set; }
        public long SizeBytes { get; set; }
    }

    public class CommunicationChannel
    {
        public string Ip { get; set; }
        public int Port { get; set; }
    }

    public class PoolDeleteParams
    {
        public string PoolId { get; set; }
    }

    public class SpdkCreationPoolParams
    {
        public string PoolName { get; set; }
        public Spdk.Client.Models.Enums.RaidLevel RaidLevel { get; set; }
        public List<string> DiskNames { get; set; } = new List<string>();
        public int StripSizeKb { get; set; }
        public long? ClusterSizeBytes { get; set; }
        public Spdk.Client.Models.Enums.LVStoreClearMethod? ClearMethod { get; set; }
    }

    public class VolumeCreationParams
    {
        public string PoolId { get; set; }
        public string VolumeName { get; set; }
        public long VolumeSizeBytes { get; set; }
    }

    public class VolumeDeleteParams
    {
        public string VolumeId { get; set; }
    }

    public class LunCreationParams
    {
        public string VolumeId { get; set; }
        public string Name { get; set; }
        public string Ip { get; set; }
        public int? Port { get; set; }
        public string TargetName { get; set; }
    }

    public class LunDeleteParams
    {
        public string Nqn { get; set; }
    }

    public class HaLunCreationParams : LunCreationParams
    {
        public string SerialNumber { get; set; }
        public ushort DeviceId { get; set; }
        public int LocalHaNodeId { get; set; }
        public int PartnerHaNodeId { get; set; }
        public string PartnerIp { get; set; }
    }

    public class HaDeviceCreationParams : HaLunCreationParams
    {
        public string HaDeviceName { get; set; }
    }

    public class SynchronizationState
    {
        public int Status { get; set; } = -1;
    }

    /// <summary>
    /// Settings of the SPDK target as its configuration file holds them.
    /// </summary>
    public class SpdkSettings
    {
        public long AllocatedMemoryMb { get; set; }
        public string CpuMask { get; set; }
        public string FtlCpuMask { get; set; }
        public string PollingCpuMask { get; set; }
        public long BufferLargePoolCount { get; set; }
    }

    /// <summary>
    /// An FTL bdev of the SPDK configuration and the CPU cores it may run on.
    /// </summary>
    public class FtlBDevCreationInfo
    {
        public string FtlName { get; set; }
        public List<int> AvailableCpuCores { get; set; } = new List<int>();
    }
}
