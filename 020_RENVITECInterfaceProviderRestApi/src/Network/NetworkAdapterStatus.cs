using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// The status of the interface.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum NetworkAdapterStatus
{
    /// <summary>
    /// This is the default, 0, when no status is known.
    /// </summary>
    [EnumMember(Value = "unknown")] Unknown = 0,

    // Link is ready to transmit packets.
    [EnumMember(Value = "up")] Up = 1,

    // Link is down.
    [EnumMember(Value = "down")] Down = 2
}
