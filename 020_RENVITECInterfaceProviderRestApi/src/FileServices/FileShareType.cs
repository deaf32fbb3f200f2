using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum FileShareType
{
    SMB = 0,
    NFS = 1
}
