using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// Models available types to identify an event
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum EventType
{
    /// <summary>
    /// StringEnumConverter writes the EnumMember values.
    /// </summary>
    [EnumMember(Value = "appliance")] Appliance = 0,
    /// <summary>
    /// The value is "System" with a capital S, so it is case sensitive on the wire.
    /// </summary>
    [EnumMember(Value = "System")] System = 1
}
