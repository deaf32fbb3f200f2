/*
 * Carries an adapter's IPv4 state as a sealed data contract; IsDhcpEnabled is nullable, so null
 * stays distinct from an explicit false.
 */
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.NetworkManager.DTO
{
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
}
