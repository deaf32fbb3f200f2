/*
 * IPv4 configuration as reported for an adapter. NetworkAdapter reads its DHCP flag and IP address
 * from this object, and the DNS servers arrive as a plain string array.
 */
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

public class NetworkAdapterIPv4Properties : ModelObject
{
    [DataMember(Name = "isDhcpEnabled")] public bool IsDhcpEnabled { get; set; }

    [DataMember(Name = "ipAddress")] public string IpAddress { get; set; }

    [DataMember(Name = "subnetMask")] public string SubnetMask { get; set; }

    [DataMember(Name = "gateway")] public string Gateway { get; set; }

    [DataMember(Name = "dnsServers")] public string[] DnsServers { get; set; }
}
