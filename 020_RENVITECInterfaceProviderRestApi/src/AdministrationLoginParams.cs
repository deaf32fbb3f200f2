/*
 * Carries the first-start administrator account over REST. Each DataMember Name fixes the
 * camel-case wire name, so renaming a C# property leaves the JSON field unchanged.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoAdministrationLoginParams.
/// </summary>
[DataContract, Serializable]
public class AdministrationLoginParams
{
    [DataMember(Name = "userName")]
    public string UserName { get; set; }

    [DataMember(Name = "newPassword")]
    public string NewPassword { get; set; }

    [DataMember(Name = "fullName")]
    public string FullName { get; set; }

    [DataMember(Name = "email")]
    public string Email { get; set; }
}
