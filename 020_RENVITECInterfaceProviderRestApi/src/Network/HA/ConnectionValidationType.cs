using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoConnectionValidationType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ConnectionValidationType
{

}
