/*
 * Adds the systemd unit name to the shared host and plugin tags.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoProcstatTags : DtoMetricTags
{
    [AerospikePropertyName("systemd_unit")]
    public string SystemdUnit { get; set; }
}
