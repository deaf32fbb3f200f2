using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>Volume state</summary>
[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum VolumeState
{
    /// <summary>Unmounted (detached volume)</summary>
    [EnumMember(Value = "unmounted")]
    Unmounted,

    /// <summary>Mounted (system volume)</summary>
    [EnumMember(Value = "mounted")]
    Mounted
}
