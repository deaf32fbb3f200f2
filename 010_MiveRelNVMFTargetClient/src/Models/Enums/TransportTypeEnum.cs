/*
 * Transport choices that Json.NET writes as the EnumMember strings "TCP" and "RDMA" rather than as
 * member names or numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Spdk.Client.Models.Enums
{
    /// <summary>
    /// Supported transports.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TransportTypeEnum
    {
        [EnumMember(Value = "TCP")]
        TCPTransport,

        [EnumMember(Value = "RDMA")]
        RDMATransport
    }
}
