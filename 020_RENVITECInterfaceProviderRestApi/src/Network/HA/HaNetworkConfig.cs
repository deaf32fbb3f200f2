/*
 * Describes one adapter of an HA node by its name, role, address, mask and MTU, each under a
 * camelCase JSON key.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoHaNetworkConfig.
/// </summary>
[DataContract, Serializable]
public class HaNetworkConfig
{
    [DataMember(Name = "adapterName")]
    public string AdapterName { get; set; }

    /// <summary>
    /// Role type from the Network namespace, shared with AdapterConfigurationModel.
    /// </summary>
    [DataMember(Name = "role")]
    public NetworkAdapterRoleType Role { get; set; }

    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    [DataMember(Name = "mask")]
    public string Mask { get; set; }

    /// <summary>
    /// An int, so it stays 0 when never set.
    /// </summary>
    [DataMember(Name = "mtu")]
    public int Mtu { get; set; }
}
