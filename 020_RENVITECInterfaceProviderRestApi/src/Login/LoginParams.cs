using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Login;

/// <summary>
/// Request body of a login: user name and password, or a token.
/// </summary>
[DataContract, Serializable]
public class LoginParams
{
    [DataMember(Name = "username")]
    public string UserName { get; set; }

    [DataMember(Name = "password")]
    public string Password { get; set; }

    [DataMember(Name = "token")]
    public string Token { get; set; }

    [DataMember(Name = "autologin")]
    public bool Autologin { get; set; }
}
