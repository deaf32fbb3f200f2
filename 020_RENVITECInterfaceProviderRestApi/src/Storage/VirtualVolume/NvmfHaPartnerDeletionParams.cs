using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoNvmfHaPartnerDeletionParams.
/// </summary>
[DataContract, Serializable]
public class NvmfHaPartnerDeletionParams
{
    [DataMember(Name = "nqn")]
    public string Nqn { get; set; }
}
