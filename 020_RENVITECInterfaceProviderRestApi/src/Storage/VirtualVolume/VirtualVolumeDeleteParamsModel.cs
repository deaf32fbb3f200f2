/*
 * Names the virtual volume to delete and the node holding it. The volume is identified by its
 * name, not by an id.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoVirtualVolumeDeleteParams.
/// </summary>
[DataContract, Serializable]
public class VirtualVolumeDeleteParamsModel
{
    [DataMember(Name = "virtualVolumeName")]
    public string VirtualVolumeName { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
