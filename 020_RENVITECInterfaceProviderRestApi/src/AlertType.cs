using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoAlertType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum AlertType
{
    Pool = 0,
    LUN,
    License,
    NvmfTargetService,
    Appliance
}
