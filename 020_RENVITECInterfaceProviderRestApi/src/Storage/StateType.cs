using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>Storage & Volume state</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum StateType
{
    /// <summary>Online</summary>
    [EnumMember(Value = "online")]
    Online,

    /// <summary>Offline</summary>
    [EnumMember(Value = "offline")]
    Offline,

    /// <summary>Under maintenance</summary>
    [EnumMember(Value = "maintenance")]
    Maintenance
}
