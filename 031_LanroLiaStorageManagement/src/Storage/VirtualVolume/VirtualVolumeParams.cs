/*
 * Parameter holders for access-rights changes, HA virtual-disk creation, heartbeat policy and HA
 * communication channels, plus a virtual-disk record and a cloneable target address. Several
 * holders start their strings and collections non-null so callers can add to them at once. The
 * partial classes here add nothing to the NVMe-oF parameter types.
 */
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    public class ChangeAccessRightsParams
    {
        public string NodeId { get; set; }
        public string VirtualDiskId { get; set; }
        public string InitiatorId { get; set; }
        /// <summary>
        /// Tells whether the initiator is granted access or has it removed.
        /// </summary>
        public AccessRightsAction Action { get; set; }
    }

    public class HAVirtualDiskCreationParams
    {
        public string Name { get; set; } = string.Empty;
        public long SizeBytes { get; set; }
        /// <summary>
        /// Each entry pairs a node id string with an integer priority. The list starts empty rather
        /// than null.
        /// </summary>
        public List<PriorityParamsModel<string>> Nodes { get; set; } = new List<PriorityParamsModel<string>>();
        public bool CreateVmfsDatastore { get; set; }
        public string Location { get; set; }
        public CacheMode CacheMode { get; set; }
        /// <summary>
        /// Given in megabytes, while SizeBytes is given in bytes.
        /// </summary>
        public long CacheSizeMb { get; set; }
        public int BlockSize { get; set; }
        public FailoverStrategyType FailoverStrategy { get; set; }
        public SynchronizationJournalType SynchronizationJournalType { get; set; }
        public string SynchronizationJournalPath { get; set; }
    }

    public class NvmfHaSetHeartbeatPolicyParams
    {
        public string NodeId { get; set; }
        public string HaDeviceName { get; set; }
        public FailoverStrategyType FailoverStrategy { get; set; }
    }

    public class HaCommunicationChannel
    {
        public string Ip { get; set; }
        public int Port { get; set; }
        public HaChannelType Type { get; set; }
    }

    public class HaCommunicationChannelsConfig
    {
        public string VirtualDiskId { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list, so enumerating the partner channels of a new config yields
        /// nothing rather than throwing.
        /// </summary>
        public IEnumerable<IscsiHaCommunicationChannelsConfig> PartnersCommunicationChannels { get; set; } = new List<IscsiHaCommunicationChannelsConfig>();
    }

    public class IscsiHaCommunicationChannelsConfig : IHaCommunicationConfig
    {
        public string VirtualDiskId { get; set; }
        public string NodeId { get; set; }
        /// <summary>
        /// Defaults to an empty channel list for the same reason.
        /// </summary>
        public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; } = new List<HaCommunicationChannel>();
    }

    public partial class NvmfHaDeviceCreationParams
    {
    }

    public partial class NvmfHaPartnerDeletionParams
    {
    }

    public partial class NvmfVirtualVolumeCreationParams
    {
    }

    public partial class HaNvmfVirtualVolumeCreationParams
    {
    }

    public class PartnerHaCommunicationChannelsConfig
    {
        public string VirtualDiskId { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list so it can be enumerated at once.
        /// </summary>
        public IEnumerable<PartnerCommunicationChannels> PartnersCommunicationChannels { get; set; } = new List<PartnerCommunicationChannels>();
    }

    public class DtoStorageLUN
    {
    }

    /// <summary>
    /// A virtual disk of the storage service and the appliances it stands on.
    /// </summary>
    public class VirtualDisk
    {
        public string VolumeName { get; set; }
        /// <summary>
        /// Starts as an empty list, so a virtual disk with no appliances can still be enumerated.
        /// </summary>
        public List<VirtualDiskAppliance> Appliances { get; set; } = new List<VirtualDiskAppliance>();
    }

    public class TargetAddress
    {
        public string Ip { get; set; }
        public int? Port { get; set; }

        public TargetAddress Clone()
        {
            // MemberwiseClone makes a shallow copy. Both fields are an immutable string and a
            // nullable int, so changing the clone never affects the original.
            return (TargetAddress)MemberwiseClone();
        }
    }
}
