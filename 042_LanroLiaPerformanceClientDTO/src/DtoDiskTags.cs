/*
 * Adds a device tag to the shared host and plugin tags.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoDiskTags : DtoMetricTags
{
    [AerospikePropertyName("device")]
    public string Device { get; set; }
}
