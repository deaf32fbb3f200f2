/*
 * Two status enums written as strings by Newtonsoft.Json and by data contracts, with the wire
 * values taken from EnumMember.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Library.Utils.ShellPiped.Models;

[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum ShellProgressStatus
{
    /// <summary>
    /// The wire values here are lowercase, such as "running" for Running.
    /// </summary>
    [EnumMember(Value = "starting")] Starting,
    [EnumMember(Value = "running")] Running,
    [EnumMember(Value = "cancelling")] Cancelling,
    [EnumMember(Value = "stopping")] Stopping,
    [EnumMember(Value = "stopped")] Stopped,
    [EnumMember(Value = "idle")] Idle
}

[DataContract]
[JsonConverter(typeof(StringEnumConverter))]
public enum ShellStatus
{
    /// <summary>
    /// The wire values here equal the member names.
    /// </summary>
    [EnumMember(Value = "Starting")] Starting,
    [EnumMember(Value = "Running")] Running,
    [EnumMember(Value = "Completed")] Completed,
    [EnumMember(Value = "Failed")] Failed,
    [EnumMember(Value = "Warning")] Warning
}
