/*
 * Disk media kinds written as "ssd" or "hdd". SSD is 0, so a field of this type that is never set
 * reads as SSD.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The disk media type
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum MediaType
{
    [EnumMember(Value = "ssd")] SSD = 0,
    [EnumMember(Value = "hdd")] HDD = 1
}
