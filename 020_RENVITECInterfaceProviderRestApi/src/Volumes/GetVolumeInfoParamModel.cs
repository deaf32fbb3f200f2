/*
 * Names one volume to look up by node id and volume id; GetVolumesInfoModel carries a list of
 * these.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoGetVolumeInfoParam.
/// </summary>
[DataContract, Serializable]
public class GetVolumeInfoParamModel
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }
}
