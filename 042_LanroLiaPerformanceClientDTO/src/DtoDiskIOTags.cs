/*
 * Extends the shared host and plugin tags with a name, stored as name.
 */
using LanroLia.DTO.Annotations;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoDiskIOTags : DtoMetricTags
{
   [AerospikePropertyName("name")]
   public string Name { get; set; }
}
