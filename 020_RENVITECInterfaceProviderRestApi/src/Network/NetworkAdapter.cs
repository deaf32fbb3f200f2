/*
 * Describes one network adapter as the API returns it. Each JSON field is named through
 * DataMember, and some fields also carry VisibleMember display keys. The DHCP flag and the IP
 * address are not stored on the adapter itself; they are read through from the nested IPv4
 * properties, so they follow that object and have no setter. Instances are built from JSON through
 * the private constructor, which receives the "id" value and passes it to the base ModelObject.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// ElementKey marks this type as a keyed element, and DataContract lets the DataMember names below
/// apply.
/// </summary>
[ElementKey, DataContract]
public class NetworkAdapter : ModelObject
{
    [VisibleMember("IDS_NETWORK_ADAPTER_NAME")]
    [DataMember(Name = "name")]
    public string NetworkName { get; set; }

    [VisibleMember("IDS_NETWORK_ADAPTER_DESCRIPTION")]
    [DataMember(Name = "description")]
    public string NetworkDescription { get; set; }

    /// <summary>
    /// HostName has no VisibleMember attribute, so it has no display key, unlike the name and
    /// description above it.
    /// </summary>
    [DataMember(Name = "hostname")] public string HostName { get; set; }

    [VisibleMember("IDS_NETWORK_ADAPTER_STATUS")]
    [DataMember(Name = "status")]
    public NetworkAdapterStatus Status { get; set; }

    [DataMember(Name = "autoconnect")] public bool AutoConnect { get; set; }

    /// <summary>
    /// MTU is nullable, so a value that is not reported stays null instead of becoming 0.
    /// </summary>
    [DataMember(Name = "mtu")] public int? Mtu { get; set; }

    /// <summary>
    /// Speed is also nullable, and its JSON name is "bandwidth" rather than the property name.
    /// </summary>
    [VisibleMember("IDS_NETWORK_ADAPTER_BANDWIDTH")]
    [DataMember(Name = "bandwidth")]
    public long? Speed { get; set; }

    [VisibleMember("IDS_NETWORK_ADAPTER_MAC")]
    [DataMember(Name = "macAddress")]
    public string MacAddress { get; set; }

    [DataMember(Name = "port")] public string Port { get; set; }

    [DataMember(Name = "duplexMode")] public string DuplexMode { get; set; }

    [DataMember(Name = "supportedLinkModes")]
    public string[] SupportedLinkModes { get; set; }

    [DataMember(Name = "advertisedLinkModes")]
    public string[] AdvertisedLinkModes { get; set; }

    [DataMember(Name = "ipv4Properties")] public NetworkAdapterIPv4Properties IPv4Properties { get; set; }

    /// <summary>
    /// Lists the enable, disable and edit actions currently offered for this adapter.
    /// </summary>
    [DataMember(Name = "availableActions")]
    public List<NetworkAdapterActionType> AvailableActions { get; set; }

    [VisibleMember("IDS_NETWORK_ADAPTER_ROLE")]
    [DataMember(Name = "role")]
    public NetworkAdapterRoleType Role { get; set; }

    [VisibleMember("IDS_NETWORK_ADAPTER_IS_DHCP")]
    [DataMember(Name = "isDhcpEnabled")]
    public bool IsDhcpEnabled
    {
        // Returns false when IPv4Properties is null, so a missing IPv4 block reads as DHCP off
        // rather than throwing.
        get { return IPv4Properties?.IsDhcpEnabled ?? false; }
    }

    [VisibleMember("IDS_NETWORK_ADAPTER_IP")]
    [DataMember(Name = "ipAddress")]
    public string IpAddress
    {
        // Returns null when the IPv4 block is absent. Otherwise it returns the address held in
        // IPv4Properties.
        get { return IPv4Properties?.IpAddress; }
    }


    #region Construct

    /// <summary>
    /// Creates a new instance of the NetworkAdapter class
    /// </summary>
    /// <param name="id">Network adapter ID</param>
    [JsonConstructor]
    private NetworkAdapter([JsonProperty("id")] string id) : base(id)
    {
    }

    #endregion
}
