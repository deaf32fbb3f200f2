/*
 * Removes the UTC_offset tag from every metric, and for S3Service metrics also the operation tag
 * and the timestamp field, so it must run after the processors that read them.
 */
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services
{
    internal sealed class CleanerMetricProcessor : IMetricProcessor
    {
        public void ProcessMetric(TelegrafMetric metric)
        {
            metric.RemoveTag("UTC_offset");
            if (metric.Plugin == PluginType.S3Service)
            {
                metric.RemoveTag("operation");
                metric.RemoveField("timestamp");
            }
        }
    }
}
