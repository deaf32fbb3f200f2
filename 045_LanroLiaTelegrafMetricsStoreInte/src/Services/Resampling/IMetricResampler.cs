/*
 * A resampler with its own id and group id, initialized from a metric, then fed samples.
 */
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling;

internal interface IMetricResampler
{
	string Id { get; }
	string GroupId { get; }

	void Initialize(TelegrafMetric metric);
	void AddSample(TelegrafMetric metric);
}
