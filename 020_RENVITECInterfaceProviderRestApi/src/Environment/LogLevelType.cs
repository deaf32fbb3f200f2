/*
 * Logging levels written as their names, from Trace through Fatal plus Off. With no explicit
 * numbers, the values come from declaration order, so Trace is 0 and Off is 6.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

/// <summary>
/// Models available logging level types
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum LogLevelType
{
    [EnumMember(Value = "Trace")] Trace,
    [EnumMember(Value = "Debug")] Debug,
    [EnumMember(Value = "Info")] Info,
    [EnumMember(Value = "Warn")] Warn,
    [EnumMember(Value = "Error")] Error,
    [EnumMember(Value = "Fatal")] Fatal,
    [EnumMember(Value = "Off")] Off
}
