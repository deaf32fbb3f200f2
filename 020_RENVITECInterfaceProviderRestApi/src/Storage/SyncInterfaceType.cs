using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>Type of interface in cluster</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum SyncInterfaceType
{
    /// <summary>Synchronization</summary>
    [EnumMember(Value = "Sync")]
    SYNC,

    /// <summary>Heartbeat</summary>
    [EnumMember(Value = "Heartbeat")]
    HEARTBEAT,

    /// <summary>iSCSI</summary>
    [EnumMember(Value = "iSCSI")]
    ISCSI
}
