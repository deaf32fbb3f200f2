/*
 * For event metrics that carry a UTC_offset tag, reads the timestamp field as local time at that
 * offset and replaces Timestamp with the matching Unix seconds.
 */
using System;
using System.Globalization;
using LanroLia.Utils;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services
{
    internal sealed class EventTimestampMetricProcessor : IMetricProcessor
    {
        public void ProcessMetric(TelegrafMetric metric)
        {
            if (metric.Type != TelegrafMetricType.Event || !metric.TryGetTag("UTC_offset", out string utcOffset))
            {
                return;
            }

            TimeSpan timestampUtcOffset = DateTimeHelper.ParseUtcOffset(utcOffset);
            // A zero offset leaves the existing Timestamp unchanged.
            if (timestampUtcOffset == TimeSpan.Zero)
            {
                return;
            }

            string ts = metric.GetStringField("timestamp");
            DateTime localDT = DateTime.Parse(ts, CultureInfo.InvariantCulture, DateTimeStyles.None);
            // A local time of 12:00 with a three-hour positive offset becomes 09:00 UTC before the
            // conversion to seconds.
            metric.Timestamp = new DateTimeOffset(localDT, timestampUtcOffset).ToUnixTimeSeconds();
        }
    }
}
