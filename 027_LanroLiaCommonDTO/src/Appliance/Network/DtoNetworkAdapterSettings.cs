/*
 * Holds the settings a caller may change on an adapter, the IPv4 data an adapter reports, and the
 * enums for cable state, status and actions.
 */
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance.Network
{
    public sealed class DtoNetworkAdapterSettings : DtoBase
    {
        /// <summary>
        /// Every member here is nullable or a reference type, so a settings object can leave any
        /// field unset.
        /// </summary>
        public bool? IsEnabled { get; set; }

        public bool? Autoconnect { get; set; }

        public string Name { get; set; }

        public int? Mtu { get; set; }

        public DtoNetworkAdapterRoleType? Role { get; set; }

        public DtoNetworkAdapterIPv4Settings IPv4Settings { get; set; }
    }

    [DataContract]
    public sealed class DtoNetworkAdapterIPv4Properties : DtoBase
    {
        [DataMember]
        public bool? IsDhcpEnabled { get; set; }

        [DataMember]
        public string IpAddress { get; set; }

        [DataMember]
        public string SubnetMask { get; set; }

        [DataMember]
        public string Gateway { get; set; }

        [DataMember]
        public string[] DnsServers { get; set; }
    }

    public enum DtoCableStateStatus
    {
        Unknown = 0,

        Plugged = 1,

        Unplugged = 2,
    }

    public enum NetworkAdapterStatusDto
    {
        Unknown = 0,

        Up = 1,

        Down = 2,
    }

    /// <summary>
    /// Enable is 0, and Disable takes the implicit next value, 1.
    /// </summary>
    public enum DtoNetworkAdapterActionType
    {
        Enable = 0,

        Disable,
    }
}
