/*
 * Adds node name, full name, email and creation time to UserNodeIdentity, which adds nodeId to
 * UserIdentity. Unlike User, CreationTime here has no custom JSON converter.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// REST form of DtoUserNode.
/// </summary>
[DataContract, Serializable]
public class UserNode : UserNodeIdentity
{
    [DataMember(Name = "nodeName")]
    public string NodeName { get; set; }

    [DataMember(Name = "fullName")]
    public string FullName { get; set; }

    [DataMember(Name = "email")]
    public string Email { get; set; }

    [DataMember(Name = "creationTime")]
    public DateTime? CreationTime { get; set; }
}
