/*
 * One user's SMB permission: the login and an access level; an unset level reads as NoAccess.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoPermissionSMB.
/// </summary>
[DataContract, Serializable]
public class PermissionSMB
{
    [DataMember(Name = "userLogin")]
    public string UserLogin { get; set; }

    [DataMember(Name = "accessLevel")]
    public UserAccessLevelSMB AccessLevel { get; set; }
}
