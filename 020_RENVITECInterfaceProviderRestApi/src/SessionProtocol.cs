using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoSessionProtocol.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SessionProtocol
{
    ISCSI = 0
}
