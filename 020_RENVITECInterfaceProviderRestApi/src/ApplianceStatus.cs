using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// Whether the appliance holding a virtual disk replica runs.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ApplianceStatus
{
    ApplianceRunning,
    ApplianceNotRunning
}
