/*
 * Describes one network adapter's address, mask, role and MTU, with short lowercase JSON names for
 * the contract members.
 */
using System.Runtime.Serialization;
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA;

[DataContract]
public class DtoHaNetworkConfig
{
    [DataMember(Name = "adapter")]
    public string AdapterName { get; set; }

    [DataMember(Name = "ip")]
    public string Ip { get; set; }

    [DataMember(Name = "mask")]
    public string Mask { get; set; }

    [DataMember(Name = "role")]
    public DtoNetworkAdapterRoleType Role { get; set; }

    /// <summary>
    /// Under DataContract, only members marked DataMember are serialized, so Mtu is left out of the
    /// contract form.
    /// </summary>
    public int Mtu { get; set; }
}
