using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoSystemServiceStatus.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SystemServiceStatus
{
    Unknown = 0,
    Running = 1,
    Stopped = 2,
    Stopping = 3,
    Starting = 4,
    Restarting = 5,
    Misconfigured = 6
}
