/*
 * Points at a user on a node through UserNodeIdentity and sets two separate switches: whether that
 * user may connect over SSH, and whether the SSH service is enabled.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// REST form of DtoSetUserSshParams.
/// </summary>
[DataContract, Serializable]
public class SetUserSshParams
{
    [DataMember(Name = "userIdentity")]
    public UserNodeIdentity UserIdentity { get; set; }

    [DataMember(Name = "allowSshConnection")]
    public bool AllowSshConnection { get; set; }

    [DataMember(Name = "enableSshService")]
    public bool EnableSshService { get; set; }
}
