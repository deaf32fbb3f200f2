/*
 * Combines systemd-unit tags with the running-count field.
 */
namespace LanroLia.Performance.Client.DTO;

public sealed class DtoProcstatMetric : DtoMetricBase<DtoProcstatTags, DtoProcstatFields>
{

}
