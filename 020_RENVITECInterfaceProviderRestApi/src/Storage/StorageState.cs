using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>Storage state</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum StorageState
{
    /// <summary>Online</summary>
    [EnumMember(Value = "online")]
    Online,

    /// <summary>Offline</summary>
    [EnumMember(Value = "offline")]
    Offline,

    /// <summary>Resynchronized</summary>
    [EnumMember(Value = "resync")]
    Resync,

    /// <summary>Reshaped</summary>
    [EnumMember(Value = "reshape")]
    Reshape,

    /// <summary>Recovering</summary>
    [EnumMember(Value = "recovery")]
    Recovery,

    /// <summary>Checked</summary>
    [EnumMember(Value = "check")]
    Check,

    /// <summary>Degraded</summary>
    [EnumMember(Value = "degraded")]
    Degraded,

    /// <summary>Broken</summary>
    [EnumMember(Value = "broken")]
    Broken
}
