namespace LanroLia.Storage.Management.SPDK
{
    public class SpdkVirtualVolume
    {
    }

    public class SpdkHaVirtualVolume
    {
    }

    public class CommunicationChannel
    {
    }

    public class PoolDeleteParams
    {
    }

    public class SpdkCreationPoolParams
    {
    }

    public class VolumeCreationParams
    {
    }

    public class VolumeDeleteParams
    {
    }

    public class LunCreationParams
    {
    }

    public class LunDeleteParams
    {
    }

    public class HaLunCreationParams
    {
    }

    public class HaDeviceCreationParams
    {
    }

    public class SynchronizationState
    {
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
