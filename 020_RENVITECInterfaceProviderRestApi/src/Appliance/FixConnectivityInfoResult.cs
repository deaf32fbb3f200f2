using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoFixConnectivityResult.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum FixConnectivityInfoResult
{
    Success = 0,
    Failure = 1
}
