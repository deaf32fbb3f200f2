using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoWipeDisksParams.
/// </summary>
[DataContract, Serializable]
public class WipeDisksParams
{
    [DataMember(Name = "disks")]
    public IEnumerable<DiskIdentity> Disks { get; set; }
}
