/*
 * Contract for deriving a string identifier from one Telegraf metric.
 */
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services;

internal interface IMetricIdGenerator
{
	string GenerateId(TelegrafMetric metric);
}
