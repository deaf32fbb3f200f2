/*
 * Lists a partner's HA channels keyed by an integer HA node id. HaPartnerCommunicationChannels
 * instead uses a string node id and adapter-based channels.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoPartnerCommunicationChannels.
/// </summary>
[DataContract, Serializable]
public class PartnerCommunicationChannels
{
    [DataMember(Name = "haNodeId")]
    public int HaNodeId { get; set; }

    [DataMember(Name = "haCommunicationChannels")]
    public IEnumerable<PartnerHaChannelConfig> HaCommunicationChannels { get; set; }
}
