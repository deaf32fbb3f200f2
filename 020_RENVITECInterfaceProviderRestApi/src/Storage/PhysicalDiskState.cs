using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The available states of a physical disk device to use with a storage pool
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum PhysicalDiskState
{
    /// <summary>
    /// Each member has an explicit number, so the wire strings and the numbers stay stable if
    /// members are reordered.
    /// </summary>
    [EnumMember(Value = "online")] Online = 0,
    [EnumMember(Value = "ready")] Ready = 1,
    [EnumMember(Value = "failed")] Failed = 2,
    [EnumMember(Value = "offline")] Offline = 3,
    [EnumMember(Value = "missing")] Missing = 4,
    [EnumMember(Value = "rw_protected")] RWProtecrted = 5,
    /// <summary>
    /// This string is camelCase, while rw_protected uses snake_case.
    /// </summary>
    [EnumMember(Value = "inUse")] InUse = 6,
    [EnumMember(Value = "reserved")] Reserved = 7,
    [EnumMember(Value = "degraded")] Degraded = 8
}
