using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// REST form of DtoClearMethod.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ClearMethod
{
    None = 0,
    Unmap = 1,
    WriteZeroes = 2
}
