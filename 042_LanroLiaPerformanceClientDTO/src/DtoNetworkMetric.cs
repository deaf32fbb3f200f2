/*
 * Combines interface-tagged network tags with received and sent byte fields.
 */
namespace LanroLia.Performance.Client.DTO;

public sealed class DtoNetworkMetric : DtoMetricBase<DtoNetworkTags, DtoNetworkFields>
{

}
