/*
 * Describes one node of an HA NVMF volume for HaNvmfVirtualVolumeCreationParams.Nodes: its node
 * and volume identifiers, its target addresses, and HaCommunicationChannel entries that name
 * adapters by id instead of giving IP settings.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoNvmfHaPartnerConfig.
/// </summary>
[DataContract, Serializable]
public class NvmfHaPartnerConfig
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "targetAddresses")]
    public IEnumerable<TargetAddress> TargetAddresses { get; set; }

    [DataMember(Name = "haCommunicationChannels")]
    public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; }
}
