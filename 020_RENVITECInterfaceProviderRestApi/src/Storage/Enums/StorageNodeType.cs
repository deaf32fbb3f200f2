using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Enums;

/// <summary>Storage node type</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum StorageNodeType
{
    /// <summary>Software VSA</summary>
    [EnumMember(Value = "swvsa")]
    SWVSA
}
