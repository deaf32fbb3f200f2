/*
 * Describes one HA channel by its network adapter identifier and its channel type. The type
 * travels in JSON as its HaChannelType name.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoHaCommunicationChannel.
/// </summary>
[DataContract, Serializable]
public class HaCommunicationChannel
{
    [DataMember(Name = "networkAdapterId")]
    public string NetworkAdapterId { get; set; }

    [DataMember(Name = "type")]
    public HaChannelType Type { get; set; }
}
