using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Login;

/// <summary>
/// Request body of a token renewal.
/// </summary>
[DataContract, Serializable]
public class RenewTokenParams
{
    [DataMember(Name = "refreshToken")]
    public string RefreshToken { get; set; }
}
