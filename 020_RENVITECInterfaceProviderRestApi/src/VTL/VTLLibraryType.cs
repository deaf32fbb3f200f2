using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoVTLLibraryType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum VTLLibraryType
{
    Unknown = 0,
    IBM_TS03584_LTO7 = 7,
    HP_MSL8096_LTO8 = 8
}
