/*
 * Contract for persisting a batch of Telegraf metrics in the metrics store.
 */
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using System.Collections.Generic;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services;

internal interface IMetricsStore
{
	void SaveMetrics(IEnumerable<TelegrafMetric> metrics);
}
