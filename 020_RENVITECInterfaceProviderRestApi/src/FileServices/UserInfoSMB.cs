/*
 * An SMB user on a node: login, full name and role; the role is sent by name, and an unset role
 * reads as User, its first member.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoUserInfoSMB.
/// </summary>
[DataContract, Serializable]
public class UserInfoSMB
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "userLogin")]
    public string UserLogin { get; set; }

    [DataMember(Name = "fullName")]
    public string FullName { get; set; }

    [DataMember(Name = "userRole")]
    public UserRoleSMB UserRole { get; set; }
}
