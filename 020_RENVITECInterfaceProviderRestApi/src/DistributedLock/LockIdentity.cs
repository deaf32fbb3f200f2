/*
 * Identifies one held lock by uid and node id, with its LockDescriptor nested as the "descriptor"
 * JSON object.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;

/// <summary>
/// REST form of DtoLockIdentity.
/// </summary>
[DataContract, Serializable]
public class LockIdentity
{
    [DataMember(Name = "uid")]
    public string Uid { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "descriptor")]
    public LockDescriptor Descriptor { get; set; }
}
