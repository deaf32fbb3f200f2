using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Performance.Client;
using LanroLia.Performance.Client.DTO;
using MiveRel.MetricsStore.Performance.Client.DTO;
using MiveRel.MetricsStore.Performance.Client.Options;

namespace MiveRel.MetricsStore.Performance.Client.DTO
{
    /// <summary>
    /// The unit of one sampling step; Real reads current values.
    /// </summary>
    public enum EDataSamplingRange
    {
        None,
        Real,
        Minute,
        Hour,
        Day,
        Month
    }

    /// <summary>
    /// Unix-second bounds (both included) and the step the samples are resampled to:
    /// SamplingFactor units of SamplingRange.
    /// </summary>
    public class DtoMetricsQuery
    {
        public bool OnlyCurrentValues { get; set; }

        public long TimestampFrom { get; set; }

        public long TimestampTo { get; set; }

        public int SamplingFactor { get; set; } = 1;

        public EDataSamplingRange SamplingRange { get; set; }
    }
}

namespace MiveRel.MetricsStore.Performance.Client.Options
{
    public enum MetricsStoreType
    {
        Http
    }

    /// <summary>
    /// Settings points at the record store the Telegraf metrics store writes (its
    /// PerformanceStore settings: 127.0.0.1:3000, namespace "lanrolia", set "metrics").
    /// </summary>
    public class MetricsStoreOptions
    {
        public MetricsStoreType Type { get; set; }

        public DtoPerformanceClientSettings Settings { get; set; } = new DtoPerformanceClientSettings
        {
            Ip = "127.0.0.1",
            Port = 3000,
            Namespace = "lanrolia",
            Set = "metrics"
        };
    }
}

namespace MiveRel.MetricsStore.Performance.Client
{
    /// <summary>
    /// Reads the samples the Telegraf metrics store keeps.
    /// </summary>
    public interface IMetricsStore
    {
        IEnumerable<T> GetMetrics<T>(DtoMetricsQuery query) where T : DtoMetricBase;
    }

    public class MetricsStoreProvider
    {
        private readonly MetricsStoreOptions _options;

        public MetricsStoreProvider(MetricsStoreOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        /// <summary>
        /// The metrics store service takes metrics in but serves no reads, so the store is read
        /// where the service writes it, through the performance client.
        /// </summary>
        public IMetricsStore GetMetricsStore() => new PerformanceClientMetricsStore(new PerformanceClient(_options.Settings));
    }

    /// <summary>
    /// Reads the table the metrics store resamples into for the query's unit ("minute", "hour",
    /// ...; current values come from the minute table) and averages each series over steps of
    /// SamplingFactor units, stamped at the step's start.
    /// </summary>
    internal sealed class PerformanceClientMetricsStore : IMetricsStore
    {
        private readonly IPerformanceClient _client;

        public PerformanceClientMetricsStore(IPerformanceClient client)
        {
            _client = client;
        }

        public IEnumerable<T> GetMetrics<T>(DtoMetricsQuery query) where T : DtoMetricBase
        {
            var range = query.OnlyCurrentValues || query.SamplingRange <= EDataSamplingRange.Real ? EDataSamplingRange.Minute : query.SamplingRange;
            var metrics = _client.GetMetrics<T>(new GetMetricsQuery(range.ToString().ToLowerInvariant(), query.TimestampFrom, query.TimestampTo)).ToList();

            if (query.OnlyCurrentValues)
            {
                return metrics.GroupBy(SeriesKey).Select(s => s.OrderBy(m => m.Timestamp).Last()).ToList();
            }

            long step = Math.Max(query.SamplingFactor, 1) * Seconds(range);
            return metrics
                .GroupBy(m => (SeriesKey(m), m.Timestamp - m.Timestamp % step))
                .Select(g => Average(g.OrderBy(m => m.Timestamp).ToList(), g.Key.Item2))
                .OrderBy(m => m.Timestamp)
                .ToList();
        }

        private static long Seconds(EDataSamplingRange range) => range switch
        {
            EDataSamplingRange.Hour => 3600,
            EDataSamplingRange.Day => 86400,
            EDataSamplingRange.Month => 86400 * 30,
            _ => 60
        };

        private static object Part(object metric, string name) => metric.GetType().GetProperty(name)?.GetValue(metric);

        /// <summary>
        /// A series is one source: the values of all its tags.
        /// </summary>
        private static string SeriesKey(DtoMetricBase metric)
        {
            var tags = Part(metric, "Tags");
            return tags == null ? "" : string.Join("|", tags.GetType().GetProperties().Select(p => p.GetValue(tags)));
        }

        /// <summary>
        /// The last sample of the step carries the mean of each numeric field of the step.
        /// </summary>
        private static T Average<T>(IReadOnlyList<T> samples, long timestamp) where T : DtoMetricBase
        {
            var result = samples[samples.Count - 1];
            var fields = Part(result, "Fields");
            foreach (var p in fields?.GetType().GetProperties().Where(p => p.CanWrite && (p.PropertyType == typeof(double) || p.PropertyType == typeof(long))) ?? Enumerable.Empty<System.Reflection.PropertyInfo>())
            {
                var mean = samples.Average(s => Convert.ToDouble(p.GetValue(Part(s, "Fields"))));
                p.SetValue(fields, p.PropertyType == typeof(long) ? (object)(long)Math.Round(mean) : mean);
            }

            result.Timestamp = timestamp;
            return result;
        }
    }
}
