/*
 * Holds an exit status as a long and a health flag that may be null.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoSmartFields : DtoMetricFields
{
    [AerospikePropertyName("exit_status")]
    public long ExitStatus { get; set; }
    
    [AerospikePropertyName("health_ok")]
    public bool? HealthOk { get; set; }
}
