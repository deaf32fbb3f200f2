/*
 * Requested changes to an adapter. The enabled and autoconnect flags are nullable so that "not
 * given" can be told apart from false, while role and MTU are plain values that default to
 * Unassigned and 0 when omitted.
 */
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

[Serializable]
[DataContract]
public class NetworkAdapterSettings
{
    #region Autoproperties

    [DataMember(Name = "enabled")] public bool? IsEnabled { get; set; }

    [DataMember(Name = "autoconnect")] public bool? Autoconnect { get; set; }

    [DataMember(Name = "name")] public string Name { get; set; }

    [DataMember(Name = "role")] public NetworkAdapterRoleType Role { get; set; }

    [DataMember(Name = "ipV4Settings")] public NetworkAdapterIPv4Settings IPv4Settings { get; set; }

    [DataMember(Name = "mtu")] public int Mtu { get; set; }

    #endregion
}
