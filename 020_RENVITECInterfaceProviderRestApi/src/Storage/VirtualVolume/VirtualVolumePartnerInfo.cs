/*
 * Describes a partner node by IP address, target name and node id. All three are plain strings,
 * and this type does not check them.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoVirtualVolumePartnerInfo.
/// </summary>
[DataContract, Serializable]
public class VirtualVolumePartnerInfo
{
    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    [DataMember(Name = "target")]
    public string Target { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
