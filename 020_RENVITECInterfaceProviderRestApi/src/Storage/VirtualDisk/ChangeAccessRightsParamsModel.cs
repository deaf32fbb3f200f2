/*
 * Request to deny or allow an initiator's access to a virtual disk on a node.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoChangeAccessRightsParams.
/// </summary>
[DataContract, Serializable]
public class ChangeAccessRightsParamsModel
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "virtualDiskId")]
    public string VirtualDiskId { get; set; }

    /// <summary>
    /// The initiator that the action applies to.
    /// </summary>
    [DataMember(Name = "initiatorId")]
    public string InitiatorId { get; set; }

    /// <summary>
    /// Deny is 0 and AllowAll is 1, so a body that leaves this out falls back to Deny.
    /// </summary>
    [DataMember(Name = "action")]
    public AccessRightsAction Action { get; set; }
}
