/*
 * Groups one node's adapters under its id.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoHaNodeNetworkConfig.
/// </summary>
[DataContract, Serializable]
public class HaNodeNetworkConfig
{
    /// <summary>
    /// Ties the adapters in Networks to one node.
    /// </summary>
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// One entry per adapter; the node id is not repeated inside each entry.
    /// </summary>
    [DataMember(Name = "networks")]
    public IEnumerable<HaNetworkConfig> Networks { get; set; }
}
