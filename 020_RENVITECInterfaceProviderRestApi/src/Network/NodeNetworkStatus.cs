using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// Network state of a node (NodeNetworkStatusDto).
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum NodeNetworkStatus
{
    Ok,
    Warning,
    Critical
}
