using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// The type of role assigned to the network adapter to control the allowed use of the network adapter.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum NetworkAdapterRoleType
{
    // No role assigned to this network adapter.
    [EnumMember(Value = "unassigned")] Unassigned = 0,

    // Network adapter assigned the iSCSI role.
    [EnumMember(Value = "iscsi")] ISCSI = 1,

    // Network adapter assigned the management role.
    [EnumMember(Value = "management")] Management = 2
}
