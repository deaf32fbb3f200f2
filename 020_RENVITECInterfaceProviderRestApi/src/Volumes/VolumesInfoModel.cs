using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoVolumesInfo.
/// </summary>
[DataContract, Serializable]
public class VolumesInfoModel
{
    [DataMember(Name = "volumes")]
    public List<VolumeDetailsModel> Volumes { get; set; }
}
