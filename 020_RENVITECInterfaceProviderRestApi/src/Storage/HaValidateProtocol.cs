using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoHaValidateProtocol.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum HaValidateProtocol
{
    ISCSI = 0,
    NVFM
}
