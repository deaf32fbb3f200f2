/*
 * Routes each batch of Telegraf metrics to one resampler chain per table, host, plugin and
 * optional plugin tag, and flushes the sample store after every batch. AddSamples keeps only
 * performance metrics from configured plugins and orders them by timestamp. It then feeds every
 * metric to its chain in each table, so each table resamples the same input with its own flush
 * interval. GetResampler builds a chain from the plugin's field options: a MetricResampler wrapped
 * by a counter converter when any field is not a gauge, or by a type converter for integer gauges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling
{
    internal sealed class MetricResamplerManager : IMetricResamplerManager
    {
        /// <summary>
        /// Limit on chains across all tables together; this class only adds chains, so each
        /// configured table multiplies the count per series.
        /// </summary>
        private static readonly int MaxResamplerCount = 1000;

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly Dictionary<string, MetricResamplerOptions.TableOptions> _tables;
        private readonly Dictionary<string, MetricResamplerOptions.PluginOptions> _plugins;
        private readonly Dictionary<string, IMetricResampler> _resamplers;
        private readonly IMetricSampleStore _sampleStore;

        public MetricResamplerManager(IOptions<MetricResamplerOptions> options, IMetricSampleStore sampleStore)
        {
            if (options.Value == null) throw new ArgumentNullException(nameof(options));
            MetricResamplerOptionsHelper.FixMistakes(options.Value);
            MetricResamplerOptionsHelper.ValidateOptions(options.Value);
            
            _tables = options.Value.Tables.ToDictionary(k => k.Name);
            _plugins = options.Value.Plugins.ToDictionary(k => k.Name);
            _resamplers = new Dictionary<string, IMetricResampler>();
            _sampleStore = sampleStore;
            _logger.Debug("Loaded tables: {@tables}", options.Value.Tables);
            _logger.Debug("Loaded plugins: {@plugins}", options.Value.Plugins);
        }

        public void AddSamples(IEnumerable<TelegrafMetric> metrics)
        {
            // Sorting by timestamp gives each chain its samples in order within a batch; a metric
            // older than a chain's state from an earlier batch is still dropped by that chain.
            metrics = metrics
                .Where(MetricSelector)
                .OrderBy(i => i.Timestamp)
                .ToList();
            foreach (var group in _tables)
            {
                foreach (var metric in metrics)
                {
                    var resampler = GetResampler(group.Key, metric);
                    resampler.AddSample(metric);
                }
            }
            // Runs once after all tables are fed; if a chain throws, for example at the resampler
            // limit, the exception leaves this method before the flush.
            _sampleStore.Flush();
        }

        private bool MetricSelector(TelegrafMetric metric)
        {
            return metric.Type == TelegrafMetricType.PerfMetric &&
                _plugins.ContainsKey(metric.PluginName);
        }

        private IMetricResampler GetResampler(string groupId, TelegrafMetric metric)
        {
            var resamplerId = GetResamplerId(groupId, metric);
            if (_resamplers.TryGetValue(resamplerId, out var resampler))
                return resampler;
            // At 1000 chains this throws rather than evicting one, so every further new series
            // fails.
            if (_resamplers.Count >= MaxResamplerCount)
                throw new InvalidOperationException($"Exceeded the maximum number of metric resamplers: '{MaxResamplerCount}'.");

            var plugin = _plugins[metric.PluginName];
            var fields = plugin.Fields;
            // With a plugin tag, fields without a TagValue apply to every tag value and the others
            // only when the metric's tag equals theirs; e.g. a field with TagValue "a" is
            // resampled only for the series whose tag is "a".
            if (!string.IsNullOrEmpty(plugin.Tag))
            {
                var tagKey = metric.GetTag(plugin.Tag);
                fields = fields.Where(i => i.TagValue == null || i.TagValue == tagKey).ToArray();
            }
            MetricResamplerOptionsHelper.ValidateFieldsOptions(fields);
            // The counter converter applies the first field's type to all listed fields.
            var fieldType = fields[0].Type;
            var fieldNames = fields.Select(i => i.Name).ToArray();

            resampler = new MetricResampler(resamplerId, groupId, _tables[groupId].FlushInterval, fieldNames, _sampleStore);
            // Any non-gauge field sends all listed fields through the counter converter; otherwise
            // integer gauges, judged by the first field, are converted to doubles, and float
            // gauges go straight to the resampler.
            if (fields.Any(i => i.Type != MetricResamplerOptions.FieldType.Gauge))
                resampler = new MetricFieldCounterConverter(resampler, fieldNames, fieldType);
            else if (fieldType == MetricResamplerOptions.FieldType.Gauge && fields[0].DataType == MetricResamplerOptions.FieldDataType.Integer)
                resampler = new MetricFieldTypeConverter(resampler, fieldNames, MetricResamplerOptions.FieldDataType.Integer, MetricResamplerOptions.FieldDataType.Float);

            // Initialize runs with the metric that created the chain, and AddSamples then sends
            // that same metric to AddSample.
            resampler.Initialize(metric);
            _resamplers.Add(resamplerId, resampler);
            _logger.Debug("Resampler [GroupId='{0}',Id='{1}',TotalCount='{2}'] created.", groupId, resamplerId, _resamplers.Count);
            return resampler;
        }

        /// <summary>
        /// Ids include the table name, so the same series gets a separate chain per table; e.g.
        /// table t1, host h, plugin p and tag value x give "t1-h-p-x".
        /// </summary>
        private string GetResamplerId(string groupId, TelegrafMetric metric)
        {
            var plugin = _plugins[metric.PluginName];
            var host = metric.GetTag("host");
            if (string.IsNullOrWhiteSpace(plugin.Tag))
                return $"{groupId}-{host}-{metric.PluginName}";
            var tag = metric.GetTag(plugin.Tag);
            return $"{groupId}-{host}-{metric.PluginName}-{tag}";
        }
    }
}
