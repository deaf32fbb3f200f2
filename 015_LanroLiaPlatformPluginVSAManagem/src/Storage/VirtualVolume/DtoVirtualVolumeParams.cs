using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume
{
    /// <summary>
    /// A new (HA) virtual volume: its name and size, and the nodes that hold it with their priority.
    /// </summary>
    public class DtoVirtualVolumeCreateParams
    {
        public string Name { get; set; } = string.Empty;

        public long SizeBytes { get; set; }

        public List<DtoStorageNodesPriority> Nodes { get; set; } = new List<DtoStorageNodesPriority>();

        public bool CreateVmfsDatastore { get; set; }
    }

    public class DtoVirtualVolumeDeleteParams
    {
        public string VirtualVolumeName { get; set; }
    }

    public class DtoVirtualVolumeEditParams
    {
        public string NodeId { get; set; }

        public string DiskId { get; set; }

        public string Name { get; set; }

        public decimal NewSizeBytes { get; set; }
    }

    /// <summary>
    /// HA channels of one partner of a virtual disk.
    /// </summary>
    public class DtoHaPartnerCommunicationChannels
    {
        public string NodeId { get; set; } = string.Empty;

        public IEnumerable<DtoHaCommunicationChannel> HaCommunicationChannels { get; set; } = new List<DtoHaCommunicationChannel>();
    }

    public class DtoHaCommunicationChannelsConfig
    {
        public string VirtualDiskId { get; set; } = string.Empty;

        public IEnumerable<DtoHaPartnerCommunicationChannels> PartnersCommunicationChannels { get; set; } = new List<DtoHaPartnerCommunicationChannels>();
    }

    /// <summary>
    /// Adds a partner to an HA NVMe-oF virtual disk.
    /// </summary>
    public class DtoAddNvmfPartnerParams
    {
        public string VirtualDiskId { get; set; } = string.Empty;

        public DtoNvmfHaPartnerConfig Partner { get; set; }
    }

    public class DtoNvmfHaSetHeartbeatPolicyParams
    {
        public string HaDeviceName { get; set; }

        public DtoFailoverStrategyType FailoverStrategy { get; set; }
    }
}
