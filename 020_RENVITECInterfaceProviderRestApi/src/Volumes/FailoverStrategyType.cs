using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

/// <summary>
/// REST form of DtoFailoverStrategyType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum FailoverStrategyType
{
    Heartbeat = 0,
    NodeMajority
}
