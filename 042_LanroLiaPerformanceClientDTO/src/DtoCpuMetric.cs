/*
 * Pairs the shared host and plugin tags with CPU fields.
 */
namespace LanroLia.Performance.Client.DTO;

public sealed class DtoCpuMetric : DtoMetricBase<DtoMetricTags, DtoCpuFields>
{

}
