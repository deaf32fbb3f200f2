/*
 * Entry point that routes a batch of metrics to resamplers as samples.
 */
using System.Collections.Generic;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling;

internal interface IMetricResamplerManager
{
	void AddSamples(IEnumerable<TelegrafMetric> metrics);
}
