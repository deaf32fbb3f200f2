/*
 * Averages each configured field over fixed timestamp windows and saves one metric per window to
 * the sample store. Initialize copies the series' tags once. AddSample opens a window at the first
 * sample's timestamp and collects field values in one ValueResampler per field. When a sample is
 * at least the flush interval past the window start, the averages are saved, stamped with the
 * window start, and a new window opens at that sample. Samples older than the current window start
 * are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling
{
    internal sealed class MetricResampler : IMetricResampler
    {
        private readonly int _flushInterval;
        private readonly string[] _fieldNames;
        /// <summary>
        /// Filled once by Initialize and copied into every saved metric.
        /// </summary>
        private readonly Dictionary<string, string> _tags;
        private readonly Dictionary<string, ValueResampler> _fieldResamplers;
        private readonly IMetricSampleStore _sampleStore;
        /// <summary>
        /// Start of the open window; null only before the first sample and between Reset and the
        /// reassignment that follows it.
        /// </summary>
        private long? _timestampFrom;
        private int _passedCount;
        private int _totalPassedCount;
        private int _flushedCount;
        private int _skippedCount;
        private int _totalSkippedCount;

        public string Id { get; }
        public string GroupId { get; }

        public MetricResampler(string id, string groupId, int flushInterval, string[] fieldNames, IMetricSampleStore sampleStore)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("Id is null or empty.", nameof(id));
            if (string.IsNullOrEmpty(groupId))
                throw new ArgumentException("Group id is null or empty.", nameof(groupId));
            if (flushInterval < 0)
                throw new ArgumentOutOfRangeException(nameof(flushInterval), flushInterval, "Flush interval is negative.");
            if (fieldNames == null || fieldNames.Length == 0)
                throw new ArgumentException("At least one field name must be defined.", nameof(_fieldNames));

            Id = id;
            GroupId = groupId;
            _flushInterval = flushInterval;
            _tags = new Dictionary<string, string>();
            _fieldNames = fieldNames;
            _fieldResamplers = fieldNames.ToDictionary(k => k, _ => new ValueResampler());
            _sampleStore = sampleStore ?? throw new ArgumentNullException(nameof(sampleStore));
        }

        public void Initialize(TelegrafMetric metric)
        {
            if (metric.Tags.Count == 0)
                throw new ArgumentException("Metric has no tags.", nameof(metric));
            // A non-empty tag set is what marks the resampler as initialized, which is why metrics
            // without tags are rejected above.
            if (_tags.Count > 0)
                throw new InvalidOperationException($"Resampler '{Id}' already initialized.");
            foreach(var k in metric.Tags)
            {
                _tags.Add(k.Key, k.Value);
            }
        }

        public void AddSample(TelegrafMetric metric)
        {
            if (_timestampFrom.HasValue == false)
                _timestampFrom = metric.Timestamp;
            else if (_timestampFrom.Value > metric.Timestamp)
            {
                _skippedCount += 1;
                _totalSkippedCount += 1;
                //Flag that the sample was skipped
                return;
            }

            // With an interval of 60 and a window opened at 0, samples at 0 and 30 are added. A
            // sample at 60 has diff 60, so it is added to the closing window, the mean of three
            // values is saved at timestamp 0, and the same sample also opens the next window at
            // 60. A sample at 75 instead would save only the mean of 0 and 30.
            var diff = metric.Timestamp - _timestampFrom.Value;
            // A sample past the boundary (diff > interval) is not added to the flushed window; it
            // opens the next one.
            if (diff >= _flushInterval )
            {
                var finalSample = diff == _flushInterval;
                if (finalSample)
                    AddSampleInternal(metric);

                var flushedMetric = Resample();
                _sampleStore.SaveSample(this, flushedMetric);
                ++_flushedCount;
                // Reset clears _timestampFrom, so it is set again right after; the per-window
                // counters go back to 0 but the total and flushed counters keep growing.
                Reset();
                _timestampFrom = metric.Timestamp;
                AddSampleInternal(metric);
            }
            else
                AddSampleInternal(metric);
        }

        private void AddSampleInternal(TelegrafMetric metric)
        {
            foreach (var k in _fieldResamplers)
            {
                // Fields are read as double, so integer and counter fields must first be converted
                // by a wrapping converter.
                var value = metric.GetDoubleField(k.Key);
                k.Value.AddSample(value);
            }
            ++_passedCount;
            ++_totalPassedCount;
        }

        private TelegrafMetric Resample()
        {
            // The saved metric carries the window start as its timestamp, not the time of the last
            // sample.
            var metric = new TelegrafMetric()
            {
                Type = TelegrafMetricType.PerfMetric,
                Timestamp = _timestampFrom.Value,
                Tags = new Dictionary<string, string>(_tags),
                Fields = new Dictionary<string, object>(),
            };
            foreach(var k in _fieldResamplers)
            {
                metric.Fields[k.Key] = k.Value.Resample();
            }
            
            return metric;
        }

        private void Reset()
        {
            foreach (var k in _fieldResamplers) k.Value.Clear();
            _passedCount = 0;
            _skippedCount = 0;
            _timestampFrom = null;
        }

        public override string ToString() => $"Id: '{Id}'. GroupId: '{GroupId}'.";
    }
}
