/*
 * Contract for a step that handles one Telegraf metric at a time.
 */
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services;

internal interface IMetricProcessor
{
	void ProcessMetric(TelegrafMetric metric);
}
