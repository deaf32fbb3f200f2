/*
 * Builds a readable metric id by joining values with hyphens: the timestamp, the host tag and the
 * plugin name, then an id or level tag for events, then the tags configured for the plugin. Plugin
 * options are keyed by Name at construction, so a duplicate name or a missing Plugins array makes
 * ToDictionary throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services
{
    internal sealed class SmartMetricIdGeneratorOptions
    {
        public sealed class PluginOptions
        {
            public string Name { get; set; }
            public string Tag { get; set; }
            public string[] Tags { get; set; }
        }

        public PluginOptions[] Plugins { get; set; }
    }

    internal sealed class SmartMetricIdGenerator : IMetricIdGenerator
    {
        private readonly Dictionary<string, SmartMetricIdGeneratorOptions.PluginOptions> _plugins;

        public SmartMetricIdGenerator(IOptions<SmartMetricIdGeneratorOptions> options)
        {
            _plugins = options.Value.Plugins.ToDictionary(k => k.Name);
        }

        public string GenerateId(TelegrafMetric metric)
        {
            // A metric with timestamp 100, host h1 and plugin cpu, configured with Tag cpu whose
            // value is total, gives 100-h1-cpu-total.
            var builder = new List<string>(5) { metric.Timestamp.ToString(), metric.GetTag("host"), metric.PluginName };
            if (metric.Type == TelegrafMetricType.Event)
            {
                // The id tag wins over level, and an event with neither tag adds nothing here.
                if (metric.TryGetTag("id", out var id))
                {
                    builder.Add(id);
                }
                else if (metric.TryGetTag("level", out var level))
                {
                    builder.Add(level);
                }
            }

            if (_plugins.TryGetValue(metric.PluginName, out var pluginOptions))
            {
                // Tag takes precedence, and Tags is read only when Tag is null, so each configured
                // entry needs one of the two.
                if (pluginOptions.Tag != null)
                {
                    builder.Add(metric.GetTag(pluginOptions.Tag));
                }
                else
                {
                    builder.AddRange(pluginOptions.Tags.Select(i => metric.GetTag(i)));
                }
            }

            var id2 = string.Join('-', builder);
            return id2;
        }
    }
}
