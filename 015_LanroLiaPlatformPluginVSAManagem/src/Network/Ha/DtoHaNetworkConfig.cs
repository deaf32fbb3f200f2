/*
 * Describes one adapter used for HA: its name, role, IP address, mask and MTU, with short contract
 * names for serialization.
 */
using System.Runtime.Serialization;
using LanroLia.Common.DTO.Appliance.Network;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha
{
    [DataContract]
    public class DtoHaNetworkConfig
    {
        [DataMember(Name = "adapter")]
        public string AdapterName { get; set; } = string.Empty;
        [DataMember(Name = "role")]
        public DtoNetworkAdapterRoleType Role { get; set; }
        [DataMember(Name = "ip")]
        public string Ip { get; set; } = string.Empty;
        [DataMember(Name = "mask")]
        public string Mask { get; set; } = string.Empty;
        /// <summary>
        /// Mtu has no DataMember attribute, so a serializer that honours the data contract does not
        /// write or read it.
        /// </summary>
        public int Mtu { get; set; }
    }
}
