/*
 * Groups per-partner HA channel lists under one virtual disk identifier. Each
 * HaPartnerCommunicationChannels entry names a node and lists the HaCommunicationChannel items for
 * that node.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoHaCommunicationChannelsConfig.
/// </summary>
[DataContract, Serializable]
public class HaCommunicationChannelsConfig
{
    [DataMember(Name = "virtualDiskId")]
    public string VirtualDiskId { get; set; }

    [DataMember(Name = "partnersCommunicationChannels")]
    public IEnumerable<HaPartnerCommunicationChannels> PartnersCommunicationChannels { get; set; }
}
