/*
 * Tests two parts of the Telegraf metrics store: resampling of raw metrics into stored samples,
 * and the ids given to metrics. Resample sets up one table named "minute" and one plugin with a
 * single field, feeds the metrics through MetricResamplerManager, and keeps every sample the
 * manager saves in a RecordingSampleStore, together with the table it was saved for. The id test
 * builds SmartMetricIdGenerator directly from its own options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options;
using Xunit;
using FieldType = LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options.MetricResamplerOptions.FieldType;

namespace Telegraf.Tests;

public class ResamplingRulesTests
{
    /// <summary>
    /// Keeps each saved sample along with the resampler's GroupId, so tests can check which table
    /// it went to. Flush does nothing, so what SaveSample receives is the whole result.
    /// </summary>
    private sealed class RecordingSampleStore : IMetricSampleStore
    {
        public readonly List<(string Table, TelegrafMetric Metric)> Saved = new();
        public void SaveSample(IMetricResampler resampler, TelegrafMetric metric) => Saved.Add((resampler.GroupId, metric));
        public void Flush() { }
    }

    /// <summary>
    /// Every metric carries host "h1" and its plugin_name. Tags passed in are added after these
    /// two, so a tag of the same key replaces them.
    /// </summary>
    private static TelegrafMetric Metric(string plugin, long ts, string field, object value, params (string, string)[] tags)
    {
        var allTags = new Dictionary<string, string> { ["host"] = "h1", ["plugin_name"] = plugin };
        foreach (var (k, v) in tags) allTags[k] = v;
        return new TelegrafMetric
        {
            Type = TelegrafMetricType.PerfMetric, Timestamp = ts, Tags = allTags,
            Fields = new Dictionary<string, object> { [field] = value }
        };
    }

    private static RecordingSampleStore Resample(string plugin, string field, FieldType type, IEnumerable<TelegrafMetric> metrics)
    {
        var options = new MetricResamplerOptions
        {
            Tables = new[] { new MetricResamplerOptions.TableOptions { Name = "minute", FlushInterval = 60, Ttl = 600 } },
            Plugins = new[]
            {
                new MetricResamplerOptions.PluginOptions
                {
                    Name = plugin,
                    Fields = new[] { new MetricResamplerOptions.FieldOptions { Name = field, Type = type } }
                }
            }
        };
        var store = new RecordingSampleStore();
        // Only the samples saved during this AddSamples call are checked.
        new MetricResamplerManager(Options.Create(options), store).AddSamples(metrics);
        return store;
    }

    [Fact]
    public void Gauge_IsAveragedPerWindow_WindowEndClosesIt_LaterSampleOpensNext()
    {
        // 0..60 is one window (60 included and reopening the next); 150 is past the next
        // boundary, so the window 60.. closes with 60 alone and 150 opens the next, which 215 closes.
        var store = Resample("cpu", "usage_idle", FieldType.Gauge, new[]
        {
            Metric("cpu", 30, "usage_idle", 20.0), Metric("cpu", 0, "usage_idle", 10.0),
            Metric("cpu", 60, "usage_idle", 30.0), Metric("cpu", 150, "usage_idle", 40.0),
            Metric("cpu", 200, "usage_idle", 50.0), Metric("cpu", 215, "usage_idle", 60.0), Metric("mem", 0, "usage_idle", 1.0)
        });

        // The first window averages 10, 20 and 30 to 20.0, even though the sample at 30 arrives
        // before the one at 0. The window opened at 150 holds 40 and 50, which average to 45.0.
        // Nothing is saved for the window that 215 opens, and the "mem" metric matches no
        // configured plugin, so it adds nothing.
        Assert.Equal(new[] { (0L, 20.0), (60L, 30.0), (150L, 45.0) },
            store.Saved.Select(s => (s.Metric.Timestamp, (double)s.Metric.Fields["usage_idle"])));
        Assert.All(store.Saved, s => Assert.Equal("minute", s.Table));
        Assert.All(store.Saved, s => Assert.Equal(TelegrafMetricType.PerfMetric, s.Metric.Type));
    }

    [Theory]
    // Counter: rate of the increase since the last reading; a drop (counter reset) counts as 0.
    [InlineData("Counter", new long[] { 1000, 1300, 1900, 1600 }, new[] { 10.0, 20.0, 0.0 })]
    // S3Counter: each reading is the amount of its own interval.
    [InlineData("S3Counter", new long[] { 1000, 300, 600, 300 }, new[] { 10.0, 20.0, 10.0 })]
    public void Counters_AreTurnedIntoRatesBeforeAveraging(string type, long[] readings, double[] rates)
    {
        // The readings are 30 s apart, at timestamps 0, 30, 60 and 90.
        var metrics = readings.Select((v, i) => Metric("net", i * 30, "bytes_recv", v, ("interface", "eth0")));

        var store = Resample("net", "bytes_recv", Enum.Parse<FieldType>(type), metrics);

        var sample = Assert.Single(store.Saved);
        Assert.Equal(0, sample.Metric.Timestamp);
        // The first reading only sets the base, and each later one gives a rate over its 30 s gap.
        // For Counter: 300/30=10, 600/30=20, and the drop gives 0, so the mean is 10. For
        // S3Counter: 300/30=10, 600/30=20, 300/30=10, so the mean is about 13.33. The comparison
        // is to 6 decimals.
        Assert.Equal(rates.Average(), (double)sample.Metric.Fields["bytes_recv"], 6);
    }

    [Fact]
    public void IdGenerator_JoinsTimestampHostPluginAndConfiguredOrEventTags()
    {
        var generator = new SmartMetricIdGenerator(Options.Create(new SmartMetricIdGeneratorOptions
        {
            Plugins = new[]
            {
                new SmartMetricIdGeneratorOptions.PluginOptions { Name = "net", Tag = "interface" },
                new SmartMetricIdGeneratorOptions.PluginOptions { Name = "disk", Tags = new[] { "device", "path" } }
            }
        }));
        var evt = Metric("mdadm", 5, "message", "degraded", ("id", "md0"), ("level", "warning"));
        evt.Type = TelegrafMetricType.Event;
        var levelOnly = Metric("mdadm", 5, "message", "degraded", ("level", "warning"));
        levelOnly.Type = TelegrafMetricType.Event;

        // An id joins timestamp, host and plugin with "-", then adds the configured tag values. A
        // single Tag gives "eth0"; a Tags list adds "sda" and "/" in the listed order.
        Assert.Equal("100-h1-net-eth0", generator.GenerateId(Metric("net", 100, "bytes_recv", 1L, ("interface", "eth0"))));
        Assert.Equal("100-h1-disk-sda-/", generator.GenerateId(Metric("disk", 100, "total", 1L, ("device", "sda"), ("path", "/"))));
        // The mdadm plugin has no configured tags. For this event, the "id" tag is used while it
        // is present; without it, as in the next case, the "level" tag is used.
        Assert.Equal("5-h1-mdadm-md0", generator.GenerateId(evt));
        Assert.Equal("5-h1-mdadm-warning", generator.GenerateId(levelOnly));
    }
}
