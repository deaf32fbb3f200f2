/*
 * Combines drive-identifying tags with exit status and health fields.
 */
namespace LanroLia.Performance.Client.DTO;

public sealed class DtoSmartMetric : DtoMetricBase<DtoSmartTags, DtoSmartFields>
{

}
