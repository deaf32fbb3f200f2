using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

/// <summary>
/// Adds the interface stored under "interface" to the base tags.
/// </summary>
public sealed class DtoNetworkTags : DtoMetricTags
{
    [AerospikePropertyName("interface")]
    public string Interface { get; set; }
}
