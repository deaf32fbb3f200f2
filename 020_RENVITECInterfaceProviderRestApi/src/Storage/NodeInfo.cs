/*
 * Names a node, its storage node type and a volume on it, for HA validation.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoNodeInfo.
/// </summary>
[DataContract, Serializable]
public class NodeInfo
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// Uses EditStorageNodeType, not either of the two StorageNodeType enums.
    /// </summary>
    [DataMember(Name = "type")]
    public EditStorageNodeType Type { get; set; }

    /// <summary>
    /// A single volume id for this node.
    /// </summary>
    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }
}
