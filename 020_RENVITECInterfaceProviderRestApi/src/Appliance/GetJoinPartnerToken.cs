using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoGetJoinPartnerToken.
/// </summary>
[DataContract, Serializable]
public class GetJoinPartnerToken
{
    [DataMember(Name = "partnerId")]
    public string partnerId { get; set; }
}
