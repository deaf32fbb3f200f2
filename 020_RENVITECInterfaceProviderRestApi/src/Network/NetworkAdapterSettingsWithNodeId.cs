using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// Adapter settings together with the node they belong to.
/// </summary>
[DataContract, Serializable]
public class NetworkAdapterSettingsWithNodeId : NetworkAdapterSettings
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
