/*
 * Extends the per-node network list of HaNetworksConfig with the checks to run, so a single body
 * carries both.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoHaNetworksValidationConfig.
/// </summary>
[DataContract, Serializable]
public class HaNetworksValidationConfig : HaNetworksConfig
{
    /// <summary>
    /// Takes one member of ConnectionValidationType, for example IgnoreBandwidth (0x0E).
    /// </summary>
    [DataMember(Name = "validationType")]
    public ConnectionValidationType ValidationType { get; set; }
}
