/*
 * Lists LTO tape generations 1 to 8, each at its matching number, with Unknown at -1. JSON sends
 * each value by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoVTLTapeType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum VTLTapeType
{
    Unknown = -1,
    LTO1 = 1,
    LTO2 = 2,
    LTO3 = 3,
    LTO4 = 4,
    LTO5 = 5,
    LTO6 = 6,
    LTO7 = 7,
    LTO8 = 8
}
