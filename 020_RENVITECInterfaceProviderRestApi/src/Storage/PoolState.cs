/*
 * Pool processing states written as "rebuild" or "checkUsableCapacity", each tagged with a
 * VisibleMember display key. Rebuild is 0, so it is the value of any field of this type that is
 * never set.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Common;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The current processing status of the pool
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum PoolState
{
    [VisibleMember("IDS_POOL_STATE_REBUILD")]
    [EnumMember(Value = "rebuild")]
    Rebuild = 0,

    [VisibleMember("IDS_CHECK_POOL_USABLE_CAPACITY")]
    [EnumMember(Value = "checkUsableCapacity")]
    CheckUsableCapacity = 1
}
