using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoSessionStatus.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SessionStatus
{
    AllowAll = 0,
    Deny = 1
}
