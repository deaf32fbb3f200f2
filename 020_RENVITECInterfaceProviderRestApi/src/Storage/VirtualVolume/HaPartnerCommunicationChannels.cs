/*
 * Lists the HA channels of one partner node, identified by a string node id.
 * HaCommunicationChannelsConfig holds a collection of these for one virtual disk.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoHaPartnerCommunicationChannels.
/// </summary>
[DataContract, Serializable]
public class HaPartnerCommunicationChannels
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "haCommunicationChannels")]
    public IEnumerable<HaCommunicationChannel> HaCommunicationChannels { get; set; }
}
