/*
 * Describes a distributed lock: the key it guards, an optional lifetime in seconds and the holding
 * node; because LockLifeTimeSec is nullable, a missing lifetime is told apart from 0 seconds.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;

/// <summary>
/// REST form of DtoLockDescriptor.
/// </summary>
[DataContract, Serializable]
public class LockDescriptor
{
    [DataMember(Name = "sourceKey")]
    public string SourceKey { get; set; }

    [DataMember(Name = "lockLifeTimeSec")]
    public long? LockLifeTimeSec { get; set; }

    [DataMember(Name = "lockHolderNodeId")]
    public string LockHolderNodeId { get; set; }
}
