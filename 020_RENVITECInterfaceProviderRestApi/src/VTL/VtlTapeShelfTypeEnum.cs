using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoVtlTapeShelfTypeEnum.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum VtlTapeShelfTypeEnum
{
    online = 0,
    offline = 1
}
