/*
 * For S3Service metrics only, converts the millisecond timestamp field to Unix seconds on
 * Timestamp and appends the operation tag to the name tag.
 */
using System;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services
{
    internal sealed class S3ServiceMetricProcessor : IMetricProcessor
    {
        public void ProcessMetric(TelegrafMetric metric)
        {
            if (metric.Plugin != PluginType.S3Service)
            {
                return;
            }

            long timestampMs = metric.GetInt64Field("timestamp");
            // 1500 ms becomes 1 second, because the sub-second remainder is dropped.
            metric.Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(timestampMs).ToUnixTimeSeconds();
            string name = metric.GetTag("name");
            string operation = metric.GetTag("operation");
            // A name of disk with an operation of read becomes disk_read.
            metric.Tags["name"] = name + "_" + operation;
        }
    }
}
