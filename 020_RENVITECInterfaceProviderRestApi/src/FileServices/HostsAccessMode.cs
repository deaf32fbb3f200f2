using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoHostsAccessMode.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum HostsAccessMode
{
    None = 0,
    AllHosts,
    SpecifiedHosts
}
