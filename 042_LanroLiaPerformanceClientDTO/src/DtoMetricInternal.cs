/*
 * Untyped form of a metric: a timestamp, plus tags and fields held in plain dictionaries, and an
 * Id with no stored name. The dictionaries start empty instead of null, and string-keyed tags are
 * given string values.
 */
using System.Collections;
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public class DtoMetricInternal
{
    public string? Id { get; set; }
    
    [AerospikePropertyName("timestamp")]
    public long TimeStamp { get; set; }
    
    [AerospikePropertyName("tags")]
    public IDictionary Tags { get; set; } = new Dictionary<string, string>();
    
    [AerospikePropertyName("fields")]
    public IDictionary Fields { get; set; } = new Dictionary<string, object>();
}
