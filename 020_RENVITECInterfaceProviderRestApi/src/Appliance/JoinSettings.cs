using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoJoinSettings.
/// </summary>
[DataContract, Serializable]
public class JoinSettings
{
    [DataMember(Name = "certificate")]
    public string Certificate { get; set; }
}
