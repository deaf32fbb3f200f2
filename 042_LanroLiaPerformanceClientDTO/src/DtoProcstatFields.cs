/*
 * Holds the running count as a long, stored as running.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoProcstatFields : DtoMetricFields
{
    [AerospikePropertyName("running")]
    public long Running { get; set; }
}
