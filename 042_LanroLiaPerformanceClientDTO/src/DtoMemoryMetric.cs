/*
 * Pairs the shared host and plugin tags with memory fields.
 */
namespace LanroLia.Performance.Client.DTO;

public sealed class DtoMemoryMetric : DtoMetricBase<DtoMetricTags, DtoMemoryFields>
{

}
