/*
 * Service contract that accepts a Telegraf metrics request for saving, exposed as a data service.
 */
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.DataServices;

public interface IMetricService : IDataService
{
	void SaveMetrics(SaveTelegrafMetricsRequest saveMetricsRequest);
}
