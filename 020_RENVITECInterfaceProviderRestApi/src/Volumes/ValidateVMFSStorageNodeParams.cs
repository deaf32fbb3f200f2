/*
 * Request to validate a set of storage nodes for VMFS, with an optional failover strategy.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoValidateVMFSStorageNodeParams.
/// </summary>
[DataContract, Serializable]
public class ValidateVMFSStorageNodeParams
{
    [DataMember(Name = "nodes")]
    public IEnumerable<StorageNodeValidationInfo> Nodes { get; set; }

    /// <summary>
    /// Null means no strategy was given, which is not the same as Heartbeat (0).
    /// </summary>
    [DataMember(Name = "haFailoverStrategy")]
    public FailoverStrategyType? HaFailoverStrategy { get; set; }
}
