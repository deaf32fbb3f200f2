/*
 * Store that takes samples per resampler and writes out pending ones on Flush.
 */
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling;

internal interface IMetricSampleStore
{
	void SaveSample(IMetricResampler resampler, TelegrafMetric metric);
	void Flush();
}
