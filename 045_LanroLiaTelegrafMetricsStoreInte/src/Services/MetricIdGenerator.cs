/*
 * Returns a new random GUID as 32 uppercase hex digits without hyphens, ignoring the metric's
 * content.
 */
using System;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services
{
    internal sealed class MetricIdGenerator : IMetricIdGenerator
    {
        public string GenerateId(TelegrafMetric metric)
        {
            return Guid.NewGuid().ToString("N").ToUpper();
        }
    }
}
