/*
 * Turns counter fields of a metric stream into rates before handing them to an inner resampler.
 * Initialize stores the first metric as a baseline. Each later metric with a newer timestamp
 * yields a copy of the previous metric whose listed fields hold a rate per timestamp unit. For
 * Counter the rate is the change since the previous value, and for any other non-gauge type it is
 * the current value itself. Out-of-order and repeated timestamps are dropped, and each accepted
 * metric becomes the baseline for the next one.
 */
using System;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling
{
    internal sealed class MetricFieldCounterConverter : IMetricResampler
    {
        private readonly IMetricResampler _resampler;
        private readonly string[] _fieldNames;
        private readonly MetricResamplerOptions.FieldType _fieldType;
        private TelegrafMetric _lastMetric;
        private int _passedCount;
        private int _skippedCount;
        private int _flushedCount;

        public string Id => _resampler.Id;
        public string GroupId => _resampler.GroupId;

        public MetricFieldCounterConverter(IMetricResampler resampler, string[] fieldNames, MetricResamplerOptions.FieldType fieldType)
        {
            _resampler = resampler ?? throw new ArgumentNullException(nameof(resampler));
            if (fieldNames == null || fieldNames.Length == 0)
                throw new ArgumentException("At least one field name must be defined.", nameof(_fieldNames));
            // Only Counter and S3Counter are accepted, since the wrapped resampler already
            // averages gauges as they are.
            if (fieldType == MetricResamplerOptions.FieldType.Gauge)
                throw new ArgumentException("Cannot transform gauge fields.", nameof(fieldType));

            _fieldNames = fieldNames;
            _fieldType = fieldType;
        }

        public void Initialize(TelegrafMetric metric)
        {
            if (_lastMetric != null)
                throw new InvalidOperationException($"Resampler '{Id}' already initialized.");
            ++_passedCount;
            // The manager passes this same metric to AddSample right after this call, where its
            // equal timestamp counts it as skipped; starting at -1 brings the count to 0.
            _skippedCount = -1;
            _lastMetric = metric;
            _resampler.Initialize(metric);
        }

        public void AddSample(TelegrafMetric metric)
        {
            // Requires Initialize first, since _lastMetric is read here; a timestamp equal to the
            // baseline also counts as skipped, so the interval below is never zero.
            if (metric.Timestamp <= _lastMetric.Timestamp)
            {
                ++_skippedCount;
                return;
            }

            // Built from the previous metric, not the current one, with only the listed fields
            // replaced.
            var newMetric = _lastMetric.Clone();
            foreach (var fieldName in _fieldNames)
            {
                double computedValue;
                if (_fieldType == MetricResamplerOptions.FieldType.Counter)
                {
                    var value = metric.GetInt64Field(fieldName);
                    var lastValue = _lastMetric.GetInt64Field(fieldName);
                    var deltaValue = value - lastValue;
                    var deltaTimestamp = metric.Timestamp - _lastMetric.Timestamp;
                    // E.g. 1000 at timestamp 100 and 1600 at 160 give (1600 - 1000) / 60 = 10.
                    computedValue = (double)deltaValue / deltaTimestamp;
                }
                else
                {
                    var value = metric.GetInt64Field(fieldName);
                    var deltaTimestamp = metric.Timestamp - _lastMetric.Timestamp;
                    // E.g. 600 at timestamp 160 after a baseline at 100 gives 600 / 60 = 10; the
                    // previous value is not used.
                    computedValue = (double)value / deltaTimestamp;
                }
                // A negative rate, such as after a counter reset, is stored as 0. It is logged
                // only for plugins other than Net.
                if (computedValue < 0)
                {
                    if (metric.Plugin == PluginType.Net)
                    {
                        computedValue = 0.0;
                    }
                    else
                    {
                        PlatformLogManager.GetDefaultLogger().Warn("Calculated gauge value is negative. Info: {@info}",
                            new { Id, GroupId, Metric = ToString(), computedValue, _lastMetric, metric });
                        computedValue = 0.0;
                    }
                }
                newMetric.Fields[fieldName] = computedValue;
            }
            _resampler.AddSample(newMetric);

            ++_passedCount;
            ++_flushedCount;
            // Set only after a sample is emitted, so a skipped metric never becomes the baseline.
            _lastMetric = metric;
        }


        public override string ToString() => $"{nameof(MetricFieldCounterConverter)}: {_fieldType} -> {MetricResamplerOptions.FieldType.Gauge}";
    }
}
