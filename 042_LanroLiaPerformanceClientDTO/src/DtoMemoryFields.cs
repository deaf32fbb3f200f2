/*
 * Holds available and total memory as doubles, stored under available and total.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoMemoryFields : DtoMetricFields
{
    [AerospikePropertyName("available")]
    public double Available { get; set; }
    
    [AerospikePropertyName("total")]
    public double Total { get; set; }
}
