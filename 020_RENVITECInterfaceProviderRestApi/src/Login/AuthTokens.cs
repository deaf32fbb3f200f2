using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Login;

/// <summary>
/// Tokens given at login and renewal: the access token (with its "Bearer " prefix) and the
/// refresh token.
/// </summary>
[DataContract, Serializable]
public class AuthTokens
{
    [DataMember(Name = "accessToken")]
    public string AccessToken { get; set; }

    [DataMember(Name = "refreshToken")]
    public string RefreshToken { get; set; }
}

/// <summary>
/// The version 1 login answer: the access token only.
/// </summary>
[DataContract, Serializable]
public class AuthTokensV1
{
    [DataMember(Name = "accessToken")]
    public string AccessToken { get; set; }
}
