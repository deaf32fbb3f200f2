using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoGetVolumesInfo.
/// </summary>
[DataContract, Serializable]
public class GetVolumesInfoModel
{
    [DataMember(Name = "volumes")]
    public List<GetVolumeInfoParamModel> Volumes { get; set; }
}
