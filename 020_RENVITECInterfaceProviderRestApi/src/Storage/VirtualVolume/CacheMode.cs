using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// The type of caching mode used by a virtual volume export
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum CacheMode
{
    /// <summary>
    /// The wire strings are lowercase "none", "wb" and "wt".
    /// </summary>
    [EnumMember(Value = "none")] NONE = 0,
    [EnumMember(Value = "wb")] WB = 1,
    [EnumMember(Value = "wt")] WT = 2,
}
