/*
 * Describes the target devices and the pool layouts open to one pool on one node.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

/// <summary>
/// REST form of DtoPoolAvailableConfiguration.
/// </summary>
[DataContract, Serializable]
public class PoolAvailableConfiguration
{
    /// <summary>
    /// Node id and pool id together name the pool this applies to.
    /// </summary>
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "poolId")]
    public string PoolId { get; set; }

    [DataMember(Name = "targetDevicesInfo")]
    public TargetDevicesInfo TargetDevicesInfo { get; set; }

    /// <summary>
    /// A read-only collection, so the layouts can be read through this property but not added to or
    /// removed from it.
    /// </summary>
    [DataMember(Name = "availablePoolLayouts")]
    public IReadOnlyCollection<AvailablePoolLayout> AvailablePoolLayouts { get; set; }
}
