/*
 * Wraps the per-node adapter lists so that several nodes go in one body.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// REST form of DtoNodesNetworkAdapterSettings.
/// </summary>
[DataContract, Serializable]
public class NodesNetworkAdapterSettings
{
    /// <summary>
    /// One element per node.
    /// </summary>
    [DataMember(Name = "nodeNetworkAdapterSettings")]
    public NodeNetworkAdapterSettings[] NodeNetworkAdapterSettings { get; set; }
}
