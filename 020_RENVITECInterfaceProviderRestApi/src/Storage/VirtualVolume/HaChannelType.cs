using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoHaChannelType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum HaChannelType
{
    Sync,
    Heartbeat
}
