/*
 * Holds bytes received and sent as doubles, stored under bytes_recv and bytes_sent.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoNetworkFields : DtoMetricFields
{
    [AerospikePropertyName("bytes_recv")]
    public double BytesRecv { get; set; }
    
    [AerospikePropertyName("bytes_sent")]
    public double BytesSent { get; set; }
}
