using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoOrderType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum OrderType
{
    Ascending = 0,
    Descending = 1
}
