using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// The type of actions that can be performed on a network adapter
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum NetworkAdapterActionType
{
    /// <summary>
    /// These are the values listed in NetworkAdapter.AvailableActions.
    /// </summary>
    [EnumMember(Value = "enable")] Enable = 0,
    [EnumMember(Value = "disable")] Disable = 1,
    [EnumMember(Value = "edit")] Edit = 2
}
