/*
 * Holds the disk total as a long, stored under the name total.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoDiskFields : DtoMetricFields
{
    [AerospikePropertyName("total")]
    public long Total { get; set; }
}
