/*
 * Combines tags carrying an extra name with disk I/O counter fields.
 */
namespace LanroLia.Performance.Client.DTO;

public sealed class DtoDiskIOMetric : DtoMetricBase<DtoDiskIOTags, DtoDiskIOFields>
{

}
