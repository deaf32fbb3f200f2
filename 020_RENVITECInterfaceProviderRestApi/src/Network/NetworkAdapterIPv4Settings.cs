/*
 * IPv4 settings sent when changing an adapter. The DHCP flag is nullable here, so an omitted value
 * can be told apart from false, unlike the reported properties, which use a plain bool.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

[Serializable]
[DataContract]
public sealed class NetworkAdapterIPv4Settings
{
    #region Autoproperties

    [DataMember(Name = "dhcpEnabled")] public bool? IsDhcpEnabled { get; set; }

    [DataMember(Name = "ip")] public string IpAddress { get; set; }

    [DataMember(Name = "subnetMask")] public string SubnetMask { get; set; }

    [DataMember(Name = "gateway")] public string Gateway { get; set; }

    /// <summary>
    /// The JSON names here ("ip", "dns", "dhcpEnabled") differ from the names used in the reported
    /// IPv4 properties.
    /// </summary>
    [DataMember(Name = "dns")] public string[] DnsServers { get; set; }

    #endregion
}
