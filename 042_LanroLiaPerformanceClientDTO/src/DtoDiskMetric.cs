/*
 * Combines device-tagged disk tags with the disk total field.
 */
namespace LanroLia.Performance.Client.DTO;

public sealed class DtoDiskMetric : DtoMetricBase<DtoDiskTags, DtoDiskFields>
{

}
