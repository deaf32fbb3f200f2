using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Enums;

/// <summary>Storage node state</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum StorageNodeState
{
    /// <summary>Online</summary>
    [EnumMember(Value = "online")]
    Online,

    /// <summary>Offline</summary>
    [EnumMember(Value = "offline")]
    Offline
}
