/*
 * Holds one node's settings for an NVMF HA device: node and volume identifiers, target name,
 * transport, target addresses, and HA channels given as full PartnerHaChannelConfig entries.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoHaNvmfPartnerCreationConfig.
/// </summary>
[DataContract, Serializable]
public class HaNvmfPartnerCreationConfig
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "targetName")]
    public string TargetName { get; set; }

    [DataMember(Name = "transportType")]
    public TransportType TransportType { get; set; }

    /// <summary>
    /// Each TargetAddress may leave its port null because TargetAddress.Port is a nullable int.
    /// </summary>
    [DataMember(Name = "targetAddresses")]
    public IEnumerable<TargetAddress> TargetAddresses { get; set; }

    [DataMember(Name = "haChannels")]
    public IEnumerable<PartnerHaChannelConfig> HaChannels { get; set; }
}
