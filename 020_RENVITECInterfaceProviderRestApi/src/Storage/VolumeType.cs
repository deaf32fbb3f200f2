using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>Type of volume</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum VolumeType
{
    /// <summary>Standard (not dedicated to specific needs)</summary>
    [EnumMember(Value = "standard")]
    Standard,

    /// <summary>Volume designated to be used as a backup repository</summary>
    [EnumMember(Value = "backupRepository")]
    BackupRepository,

    /// <summary>Standard type volume for 1.0 cluster</summary>
    [EnumMember(Value = "standard_legacy_v1")]
    StandardLegacyV1
}
