/*
 * Carries disk I/O counters, with read and write byte amounts as doubles and operation counts as
 * longs; ReadIops and WriteIops are stored as reads and writes.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoDiskIOFields : DtoMetricFields
{
    [AerospikePropertyName("read_bytes")]
    public double ReadBytes { get; set; }
    
    [AerospikePropertyName("write_bytes")]
    public double WriteBytes { get; set; }
    
    [AerospikePropertyName("reads")]
    public long ReadIops { get; set; }
    
    [AerospikePropertyName("writes")]
    public long WriteIops { get; set; }
}
