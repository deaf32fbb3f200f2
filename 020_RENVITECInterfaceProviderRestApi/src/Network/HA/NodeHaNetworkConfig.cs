using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoNodeHaNetworkConfig.
/// </summary>
[DataContract, Serializable]
public class NodeHaNetworkConfig : HaNetworkConfig
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
