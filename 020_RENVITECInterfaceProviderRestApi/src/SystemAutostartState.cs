using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoSystemAutostartState.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SystemAutostartState
{
    Unknown = 0,
    Enabled = 1,
    Disabled = 2,
    Static = 3,
    Masked = 4,
    Indirect = 5,
    Generated = 6
}
