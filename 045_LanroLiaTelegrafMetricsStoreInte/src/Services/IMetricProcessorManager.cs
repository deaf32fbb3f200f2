/*
 * Ordered collection of metric processors with a count, applying them to a whole batch.
 */
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using System.Collections.Generic;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services;

internal interface IMetricProcessorManager : IEnumerable<IMetricProcessor>
{
	int Count { get; }

	void ProcessMetrics(IEnumerable<TelegrafMetric> metrics);
}
