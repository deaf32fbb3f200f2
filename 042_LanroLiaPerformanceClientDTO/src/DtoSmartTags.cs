/*
 * Adds drive identity tags to the shared host and plugin tags: device, serial number, wwn, model
 * and capacity. Each is a string, so capacity is kept as text rather than a number.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoSmartTags : DtoMetricTags
{
    [AerospikePropertyName("device")]
    public string Device { get; set; }
    
    [AerospikePropertyName("serial_no")]
    public string SerialNo { get; set; }
    
    [AerospikePropertyName("wwn")]
    public string Wwn { get; set; }
    
    [AerospikePropertyName("model")]
    public string Model { get; set; }
    
    [AerospikePropertyName("capacity")]
    public string Capacity { get; set; }
}
