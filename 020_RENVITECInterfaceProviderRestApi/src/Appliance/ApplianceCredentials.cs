/*
 * Login data for reaching another appliance by IP, with user name, password and token fields and a
 * JoinPartners flag; keys are camelCase, for example "userName".
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoApplianceCredentials.
/// </summary>
[DataContract, Serializable]
public class ApplianceCredentials
{
    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    [DataMember(Name = "userName")]
    public string UserName { get; set; }

    [DataMember(Name = "password")]
    public string Password { get; set; }

    [DataMember(Name = "joinPartners")]
    public bool JoinPartners { get; set; }

    [DataMember(Name = "token")]
    public string Token { get; set; }
}
