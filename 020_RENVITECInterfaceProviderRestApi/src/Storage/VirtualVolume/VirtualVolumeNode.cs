/*
 * Ties a node id to its list of TargetAddress entries. NvmfVirtualVolumeCreationParams uses this
 * type as its NodeConfig.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoVirtualVolumeNode.
/// </summary>
[DataContract, Serializable]
public class VirtualVolumeNode
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "targetAddresses")]
    public IEnumerable<TargetAddress> TargetAddresses { get; set; }
}
