/*
 * Parameters for creating HA NVMf virtual volumes and devices: a top-level request names the
 * volume, target and transport and lists partner nodes, while device creation params pair a local
 * and a partner creation config with numeric HA node ids and a device identity.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume
{
    public class DtoHaNvmfVirtualVolumeCreationParams
    {
        public string Name { get; set; }
        public string TargetName { get; set; }
        public DtoTransportType TransportType { get; set; }
        public DtoNvmfHaPartnerConfig[] Nodes { get; set; }
    }

    public class DtoNvmfHaDeviceCreationParams
    {
        public string SerialNumber { get; set; }
        public string BDevAioName { get; set; }

        public string HaDeviceName { get; set; }

        /// <summary>
        /// Local and partner HA node ids are integers, separate from the string NodeId carried in
        /// each creation config.
        /// </summary>
        public int LocalHaNodeId { get; set; }
        public int PartnerHaNodeId { get; set; }
        public DtoNvmfHaDeviceIdentity DeviceIdentity { get; set; }
        public DtoHaNvmfPartnerCreationConfig LocalCreationConfig { get; set; }
        public DtoHaNvmfPartnerCreationConfig PartnerCreationConfig { get; set; }
    }

    public class DtoHaNvmfPartnerCreationConfig
    {
        public string NodeId { get; set; } = string.Empty;
        public string VolumeId { get; set; } = string.Empty;
        public string TargetName { get; set; } = string.Empty;
        public DtoTransportType TransportType { get; set; }
        /// <summary>
        /// Address and channel sequences start as empty lists, unlike DtoNvmfHaPartnerConfig, whose
        /// sequences stay null until set.
        /// </summary>
        public IEnumerable<DtoTargetAddress> TargetAddresses { get; set; } = new List<DtoTargetAddress>();
        public IEnumerable<DtoPartnerHaChannelConfig> HaChannels { get; set; } = new List<DtoPartnerHaChannelConfig>();
    }

    public class DtoNvmfHaDeviceIdentity
    {
        /// <summary>
        /// An unsigned 16-bit value, so it ranges from 0 to 65535.
        /// </summary>
        public ushort DeviceId { get; set; }
        public string Uuid { get; set; }
    }

    /// <summary>
    /// Per-node entry of the top-level request: node, volume, target addresses and HA communication
    /// channels.
    /// </summary>
    public class DtoNvmfHaPartnerConfig
    {
        public string NodeId { get; set; }
        public string VolumeId { get; set; }
        public IEnumerable<DtoTargetAddress> TargetAddresses { get; set; }
        public IEnumerable<DtoHaCommunicationChannel> HaCommunicationChannels { get; set; }
    }
}
