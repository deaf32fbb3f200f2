/*
 * Carries vCenter login credentials and wraps them in a plugin response that holds either a
 * message or a user, chosen by constructor.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Utils.JsonConverters;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration
{
  public class VCenterUser
  {
    [DataMember(Name = "login")]
    public string Login { get; set; }

    /// <summary>
    /// Password goes through Base64PasswordConverter in Newtonsoft.Json and is tagged
    /// SensitiveData.
    /// </summary>
    [DataMember(Name = "password")]
    [JsonConverter(typeof(Base64PasswordConverter))]
    [SensitiveData]
    public string Password { get; set; }
  }

  [DataContract]
  public class VCenterUserResponse : VCenterPluginResponse
  {
    [DataMember(Name = "user")]
    public VCenterUser User { get; }

    public VCenterUserResponse(System.Net.HttpStatusCode statusCode, string message)
      : base(statusCode, message)
    {
      User = null;
    }

    /// <summary>
    /// The base constructor leaves Message empty here, while the other overload leaves User null.
    /// </summary>
    public VCenterUserResponse(System.Net.HttpStatusCode statusCode, VCenterUser user)
      : base(statusCode)
    {
      User = user;
    }
  }
}
