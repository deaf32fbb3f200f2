using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoWriteProtectTapeEnum.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum WriteProtectTapeEnum
{
    Off = 0,
    On = 1
}
