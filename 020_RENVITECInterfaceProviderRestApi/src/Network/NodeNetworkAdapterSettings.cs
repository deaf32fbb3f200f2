/*
 * Lists the adapter settings of one node.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// REST form of DtoNodeNetworkAdapterSettings.
/// </summary>
[DataContract, Serializable]
public class NodeNetworkAdapterSettings
{
    /// <summary>
    /// Node that owns every entry in AdapterSettings.
    /// </summary>
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// An array, so it can hold zero or more adapter entries.
    /// </summary>
    [DataMember(Name = "adapterSettings")]
    public NetworkAdapterSettings[] AdapterSettings { get; set; }
}
