/*
 * Node role values, serialized by Json.NET as strings; SYNC_REPLICA is the only member.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Spdk.Client.Models.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum  NodeTypeEnum
    {
        [EnumMember(Value = "SYNC_REPLICA")]
        SYNC_REPLICA
    }
}
