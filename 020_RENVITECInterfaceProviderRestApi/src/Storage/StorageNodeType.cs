using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>Storage node type</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum StorageNodeType
{
    /// <summary>Unknown</summary>
    [EnumMember(Value = "unknown")]
    UNKNOWN,

    /// <summary>
    /// Written as "miverel" in JSON. The StorageNodeType in the Enums namespace is a separate enum
    /// and has no such value.
    /// </summary>
    [EnumMember(Value = "miverel")]
    MIVEREL
}
