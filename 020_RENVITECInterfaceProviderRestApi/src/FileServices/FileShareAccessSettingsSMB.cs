/*
 * SMB share access: a permission for each user, a guest access level, and whether the share is
 * browseable.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareAccessSettingsSMB.
/// </summary>
[DataContract, Serializable]
public class FileShareAccessSettingsSMB
{
    [DataMember(Name = "usersAccess")]
    public IEnumerable<PermissionSMB> UsersAccess { get; set; }

    /// <summary>
    /// Reads as NoAccess, the zero member of UserAccessLevelSMB, when it is not sent.
    /// </summary>
    [DataMember(Name = "guestAccess")]
    public UserAccessLevelSMB GuestAccess { get; set; }

    [DataMember(Name = "isBrowseable")]
    public bool IsBrowseable { get; set; }
}
