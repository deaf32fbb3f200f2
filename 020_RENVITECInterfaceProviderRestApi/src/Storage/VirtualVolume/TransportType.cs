using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;

/// <summary>
/// REST form of DtoTransportType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TransportType
{
    TCP = 0,
    RDMA = 1
}
