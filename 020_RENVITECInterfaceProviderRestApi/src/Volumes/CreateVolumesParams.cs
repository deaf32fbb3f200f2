using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoCreateVolumesParams.
/// </summary>
[DataContract, Serializable]
public class CreateVolumesParams
{
    [DataMember(Name = "volumes")]
    public List<CreateVolumeParams> Volumes { get; set; }
}
