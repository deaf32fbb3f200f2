using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance.Network
{
    /// <summary>
    /// Requested IPv4 change; a null member leaves that setting as it is.
    /// </summary>
    public sealed class DtoNetworkAdapterIPv4Settings : DtoBase
    {
        public bool? IsDhcpEnabled { get; set; }

        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }

        public string Gateway { get; set; }

        public string[] DnsServers { get; set; }
    }
}
