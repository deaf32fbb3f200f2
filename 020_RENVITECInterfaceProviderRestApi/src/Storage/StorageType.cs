using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>Type of storage</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum StorageType
{
    /// <summary>Hardware (RAID controller)</summary>
    [EnumMember(Value = "hardware")]
    Hardware,

    /// <summary>MDRaid</summary>
    [EnumMember(Value = "md")]
    MD,

    /// <summary>ZFS type storage</summary>
    [EnumMember(Value = "zfs")]
    ZFS,

    /// <summary>Hardware RAID storage for 1.0 cluster</summary>
    [EnumMember(Value = "hardware_legacy_v1")]
    HardwareLegacyV1,

    /// <summary>MD Raid storage for 1.0 cluster</summary>
    [EnumMember(Value = "md_legacy_v1")]
    MDLegacyV1
}
