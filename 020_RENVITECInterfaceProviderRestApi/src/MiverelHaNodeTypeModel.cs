/*
 * Lists HA node types as single-bit values, written to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoMiverelHaNodeType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum MiverelHaNodeTypeModel
{
    Unknown = 0,
    Sync = 1,
    /// <summary>
    /// Each member shifts the one before it left by one bit: Sync 1, Async 2, Heartbeat 4, Witness
    /// 8, SIS 16, Ch 32.
    /// </summary>
    Async = Sync<<1,
    Heartbeat = Async<<1,
    Witness = Heartbeat<<1,
    SIS = Witness<<1,
    Ch = SIS<<1
}
