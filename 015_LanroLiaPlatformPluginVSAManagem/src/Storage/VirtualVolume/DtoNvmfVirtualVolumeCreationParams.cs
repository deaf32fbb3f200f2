/*
 * Parameters for creating an NVMf virtual volume on one node, plus shared types for target
 * addresses and HA channels between partners. A creation request names the volume, target, backing
 * volume and transport, and points to a node entry listing the addresses to expose. Channel
 * configs are grouped by HA node id inside a per-virtual-disk container.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume
{
    public class DtoNvmfVirtualVolumeCreationParams
    {
        public string Name { get; set; }
        public string TargetName { get; set; }
        public string VolumeId { get; set; }
        public DtoTransportType Transport { get; set; }
        public DtoVirtualVolumeNode NodeConfig { get; set; }
    }

    public class DtoTargetAddress
    {
        public string Ip { get; set; }
        /// <summary>
        /// Port is nullable, so an address may omit it, whereas DtoPartnerHaChannelConfig always
        /// takes an int port.
        /// </summary>
        public int? Port { get; set; }
    }

    public class DtoPartnerHaCommunicationChannelsConfig
    {
        public string VirtualDiskId { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public IEnumerable<DtoPartnerCommunicationChannels> PartnersCommunicationChannels { get; set; } 
            = new List<DtoPartnerCommunicationChannels>();
    }

    /// <summary>
    /// Immutable: the HA node id and channels are set once in the constructor, with no setters, and
    /// the sequence is stored as passed.
    /// </summary>
    public class DtoPartnerCommunicationChannels
    {
        public int HaNodeId { get; }
        public IEnumerable<DtoPartnerHaChannelConfig> HaCommunicationChannels { get; }

        public DtoPartnerCommunicationChannels(int haNodeId, IEnumerable<DtoPartnerHaChannelConfig> haCommunicationChannels)
        {
            HaCommunicationChannels = haCommunicationChannels;
            HaNodeId = haNodeId;
        }
    }

    /// <summary>
    /// Immutable description of one HA channel endpoint: type, transport, IP, port, adapter, mask,
    /// MTU and owning node, all set only by the constructor.
    /// </summary>
    public class DtoPartnerHaChannelConfig
    {
        public DtoHaChannelType Type { get; }
        public DtoTransportType TransportType { get; }
        public string Ip { get; }
        public int Port { get; }
        public string AdapterName { get; }
        public string Mask { get; }
        public int Mtu { get; }
        public string NodeId { get; }

        /// <summary>
        /// Parameters are positional, and ip, adapterName, mask and nodeId are all strings, so
        /// swapped arguments still compile; named arguments keep them in their right slots.
        /// </summary>
        public DtoPartnerHaChannelConfig(DtoHaChannelType type,
                                         DtoTransportType transportType,
                                         string ip,
                                         int port,
                                         string adapterName,
                                         string mask,
                                         int mtu,
                                         string nodeId)
        {
            Type = type;
            TransportType = transportType;
            Ip = ip;
            Port = port;
            AdapterName = adapterName;
            Mask = mask;
            Mtu = mtu;
            NodeId = nodeId;
        }
    }

    /// <summary>
    /// Node entry of a single-node creation request: a node id and its target addresses, null until
    /// set.
    /// </summary>
    public class DtoVirtualVolumeNode
    {
        public string NodeId { get; set; }
        public IEnumerable<DtoTargetAddress> TargetAddresses { get; set; }
    }
}
