/*
 * Request to rename a file-share user on a node from userName to newUserName, also carrying a new
 * password; the keys are camelCase, such as "newUserName".
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareUserChangeParams: renames a file-share user.
/// </summary>
[DataContract, Serializable]
public class FileShareUserRenameParams : ModelObject
{
    [DataMember(Name = "objectType")]
    public string ObjectType { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "userName")]
    public string UserName { get; set; }

    [DataMember(Name = "newUserName")]
    public string NewUserName { get; set; }

    [DataMember(Name = "newPassword")]
    public string NewPassword { get; set; }
}
