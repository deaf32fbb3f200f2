/*
 * Names the two adapters of a pairwise network check, source and target.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoValidationAdaptersDescription.
/// </summary>
[DataContract, Serializable]
public class ValidationAdaptersDescription
{
    /// <summary>
    /// Carries NodeId on top of HaNetworkConfig, so each side names its own node.
    /// </summary>
    [DataMember(Name = "sourceNetwork")]
    public NodeHaNetworkConfig SourceNetwork { get; set; }

    [DataMember(Name = "targetNetwork")]
    public NodeHaNetworkConfig TargetNetwork { get; set; }
}
