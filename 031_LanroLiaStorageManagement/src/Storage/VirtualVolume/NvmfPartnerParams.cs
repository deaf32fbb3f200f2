/*
 * Adds the volume type to the HA NVMe-oF creation parameters and defines the node, partner,
 * device-identity and channel shapes that HA NVMe-oF volumes are built from. It also describes
 * network adapters and the initiator sessions or ACL entries of virtual disks. Target addresses
 * and HA channels are carried as sequences. The creation config starts with empty strings and
 * lists, so a fresh instance holds no null there, while the other types leave their references
 * null until they are assigned.
 */
using System.Collections.Generic;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.SPDK;

namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    public partial class HaNvmfVirtualVolumeCreationParams
    {
        /// <summary>
        /// Set by the type itself, not taken from the request.
        /// </summary>
        public VirtualVolumeType VolumeType { get; set; } = VirtualVolumeType.SpdkNvmfHa;
    }

    public class VirtualVolumeNode
    {
        public string NodeId { get; set; }
        public IEnumerable<TargetAddress> TargetAddresses { get; set; }
    }

    public class NvmfHaPartnerConfig
    {
        public string NodeId { get; set; }
        public string VolumeId { get; set; }
        public IEnumerable<TargetAddress> TargetAddresses { get; set; }
        public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; }
    }

    /// <summary>
    /// Adds a partner to an HA NVMe-oF virtual disk.
    /// </summary>
    public class AddNvmfPartnerParams
    {
        /// <summary>
        /// Starts out as an empty string, so a fresh instance never has a null id.
        /// </summary>
        public string VirtualDiskId { get; set; } = string.Empty;
        public NvmfHaPartnerConfig Partner { get; set; }
    }

    public class NvmfHaDeviceIdentity
    {
        public ushort DeviceId { get; set; }
        public string Uuid { get; set; }
    }

    public class HaNvmfPartnerCreationConfig
    {
        /// <summary>
        /// Every member here defaults to an empty string or an empty list, so the partner config
        /// can be enumerated or compared without null checks right after construction.
        /// </summary>
        public string NodeId { get; set; } = string.Empty;
        public string VolumeId { get; set; } = string.Empty;
        public string TargetName { get; set; } = string.Empty;
        /// <summary>
        /// Left at the enum's zero value unless it is set.
        /// </summary>
        public TransportType TransportType { get; set; }
        public IEnumerable<TargetAddress> TargetAddresses { get; set; } = new List<TargetAddress>();
        public IEnumerable<ExtendedHaChannelConfig> HaChannels { get; set; } = new List<ExtendedHaChannelConfig>();
    }

    public class PartnerCommunicationChannels
    {
        /// <summary>
        /// An integer HA node number, unlike the string node ids in the other types here.
        /// </summary>
        public int HaNodeId { get; set; }
        public IEnumerable<ExtendedHaChannelConfig> HaCommunicationChannels { get; set; }
    }

    /// <summary>
    /// A network adapter of a node.
    /// </summary>
    public class NetworkAdapter
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string HostId { get; set; }
        public string HostName { get; set; }
        public string Description { get; set; }
        public NetworkAdapterStatus Status { get; set; }
        public CableStateStatus CableState { get; set; }
        public bool Autoconnect { get; set; }
        /// <summary>
        /// Nullable, so an adapter can carry no MTU or speed at all instead of a zero.
        /// </summary>
        public int? Mtu { get; set; }
        public long? Speed { get; set; }
        public string MacAddress { get; set; }
        public string Port { get; set; }
        public string DuplexMode { get; set; }
        public string[] SupportedLinkModes { get; set; }
        public string[] AdvertisedLinkModes { get; set; }
        public NetworkAdapterIPv4Properties IPv4Properties { get; set; }
        public IEnumerable<NetworkAdapterActionType> AvailableActions { get; set; }
        public NetworkAdapterRoleType Role { get; set; }
    }

    public class NetworkAdapterIPv4Properties
    {
        /// <summary>
        /// Nullable, so the DHCP setting can be absent rather than forced to true or false.
        /// </summary>
        public bool? IsDhcpEnabled { get; set; }
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public string[] DnsServers { get; set; }
    }

    /// <summary>
    /// An initiator session or an access-control entry of a virtual disk on one appliance.
    /// </summary>
    public class SessionAndACL
    {
        public SessionAndACLType Type { get; set; }
        public string Initiator { get; set; }
        public SessionProtocol Protocol { get; set; }
        public SessionStatus Status { get; set; }
    }

    public enum SessionAndACLType
    {
        /// <summary>
        /// The explicit numbers fix each member's integer value, so reordering the members does not
        /// change what they convert to.
        /// </summary>
        Initiator = 0,
        ACL = 1
    }

    public enum SessionProtocol
    {
        ISCSI = 0
    }

    public enum SessionStatus
    {
        /// <summary>
        /// AllowAll is 0, so a SessionStatus that was never set reads as AllowAll.
        /// </summary>
        AllowAll = 0,
        Deny = 1
    }
}
