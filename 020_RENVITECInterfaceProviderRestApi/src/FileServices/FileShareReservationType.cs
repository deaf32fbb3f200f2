using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareReservationType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum FileShareReservationType
{
    FileShareUpdate = 0
}
