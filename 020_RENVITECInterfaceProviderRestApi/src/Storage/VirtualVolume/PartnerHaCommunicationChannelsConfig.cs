/*
 * Groups PartnerCommunicationChannels entries under one virtual disk id. It mirrors
 * HaCommunicationChannelsConfig, but keys partners by integer HA node id and uses full endpoint
 * settings.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoPartnerHaCommunicationChannelsConfig.
/// </summary>
[DataContract, Serializable]
public class PartnerHaCommunicationChannelsConfig
{
    [DataMember(Name = "virtualDiskId")]
    public string VirtualDiskId { get; set; }

    [DataMember(Name = "partnersCommunicationChannels")]
    public IEnumerable<PartnerCommunicationChannels> PartnersCommunicationChannels { get; set; }
}
