/*
 * Describes one iSCSI session or ACL entry together with its initiator and access status.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoSessionAndACL.
/// </summary>
[DataContract, Serializable]
public class SessionAndACL : ModelObject
{
    /// <summary>
    /// Initiator (0) or ACL (1).
    /// </summary>
    [DataMember(Name = "type")]
    public SessionAndACLType Type { get; set; }

    [DataMember(Name = "initiator")]
    public string Initiator { get; set; }

    /// <summary>
    /// ISCSI is currently the only member.
    /// </summary>
    [DataMember(Name = "protocol")]
    public SessionProtocol Protocol { get; set; }

    /// <summary>
    /// AllowAll is 0 and Deny is 1 here, which is the reverse of AccessRightsAction.
    /// </summary>
    [DataMember(Name = "status")]
    public SessionStatus Status { get; set; }
}
