/*
 * Command outcome states written as strings. ERROR serializes in upper case, while Completed and
 * Failed keep their casing.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Spdk.Client.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExecutionStatus
    {
        [EnumMember(Value = "Completed")]
        Completed,

        [EnumMember(Value = "Failed")]
        Failed,

        [EnumMember(Value = "ERROR")]
        ERROR
    }
}
