/*
 * Token and user name given for joining a partner; the JSON keys are "token" and "username", all
 * lower case.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoJoinPartnerToken.
/// </summary>
[DataContract, Serializable]
public class JoinPartnerToken
{
    [DataMember(Name = "token")]
    public string Token { get; set; }

    [DataMember(Name = "username")]
    public string Username { get; set; }
}
