using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// A pool named by its node and id.
/// </summary>
[DataContract, Serializable]
public class PoolIdentity
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "poolId")]
    public string PoolId { get; set; }
}
