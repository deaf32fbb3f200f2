using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoHaNetworksConfig.
/// </summary>
[DataContract, Serializable]
public class HaNetworksConfig
{
    [DataMember(Name = "nodes")]
    public IEnumerable<HaNodeNetworkConfig> Nodes { get; set; }
}
