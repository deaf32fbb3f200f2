/*
 * Has the same shape as the IPv4 properties but no data-contract attributes; a null IsDhcpEnabled
 * stays distinct from false.
 */
using LanroLia.DTO;

namespace LanroLia.NetworkManager.DTO
{
    public sealed class DtoNetworkAdapterIPv4Settings : DtoBase
    {
        public bool? IsDhcpEnabled { get; set; }

        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }

        public string Gateway { get; set; }

        public string[] DnsServers { get; set; }
    }
}
