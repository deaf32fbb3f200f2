/*
 * Holds the CPU idle reading, stored under the name usage_idle.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoCpuFields : DtoMetricFields
{
    [AerospikePropertyName("usage_idle")]
    public double UsageIdle { get; set; }
}
