using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoSyncStatus.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SyncStatus
{
    UNKNOWN = -1
}
