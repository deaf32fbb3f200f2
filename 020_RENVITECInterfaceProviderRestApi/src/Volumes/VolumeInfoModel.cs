using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// A storage volume named by its node and id (DtoVolumeInfo).
/// </summary>
[DataContract, Serializable]
public class VolumeInfoModel
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "volumeName")]
    public string VolumeName { get; set; }
}
