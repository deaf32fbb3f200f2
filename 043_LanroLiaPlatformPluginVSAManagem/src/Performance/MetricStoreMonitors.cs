using LanroLia.Performance.Client.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Utils;
using NLog;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    /// <summary>
    /// Answers a performance query for one resource group of the node with that host name.
    /// </summary>
    internal interface IVSAResourceMonitor
    {
        DtoNodePerformance Query(string hostId, string resourceGroup, DtoPerformanceDataQuery query);
    }

    /// <summary>
    /// Reads the metric samples of the query's period and host from the metrics store: one column per
    /// source (CPU, interface, disk) and value, one record per sample time, the gaps of the
    /// period filled with empty records.
    /// </summary>
    internal abstract class MetricStoreMonitor<TMetric, TTags, TFields> : VSAResourceUsageMonitor
        where TMetric : DtoMetricBase<TTags, TFields>
        where TTags : DtoMetricTags
        where TFields : DtoMetricFields
    {
        protected override ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The value names of the resource group, as the metrics store keeps them, and how each is
        /// read from a sample.
        /// </summary>
        protected abstract (string Name, Func<TFields, double> Value)[] Values { get; }

        /// <summary>
        /// The source a sample belongs to, such as the CPU, interface or disk name.
        /// </summary>
        protected virtual string Context(TTags tags) => "";

        protected override DtoNodePerformance QueryData(string hostId, DtoPerformanceDataQuery query)
        {
            var storeQuery = MetricStoreService.Create(query.Period);
            var metrics = MetricStoreService.Instance.GetMetric<TMetric>(storeQuery).Where(m => m.Tags?.Host == hostId).ToList();
            var sources = metrics.Select(m => (Node: m.Tags?.Host ?? "", Context: m.Tags == null ? "" : Context(m.Tags)))
                .Distinct().OrderBy(s => s.Node).ThenBy(s => s.Context).ToList();

            var data = new DtoNodePerformance { NodeName = sources.FirstOrDefault().Node };
            foreach (var source in sources)
            {
                foreach (var value in Values)
                {
                    var values = metrics.Where(m => (m.Tags?.Host ?? "", m.Tags == null ? "" : Context(m.Tags)) == source).Select(m => value.Value(m.Fields)).ToList();
                    data.DataHeader.Add(new DtoPerformanceDataColumnInfo
                    {
                        Name = value.Name,
                        DataIndex = data.DataHeader.Count,
                        Context = source.Context,
                        Node = source.Node,
                        ValuesRange = new DtoPerformanceValuesRange { MinValue = values.Min(), MaxValue = values.Max() }
                    });
                }
            }

            foreach (var sample in metrics.GroupBy(m => m.Timestamp).OrderBy(g => g.Key))
            {
                var record = new DtoPerformanceRecord { TimeStampUtc = DateTimeHelper.ParseUnixTimeSeconds(sample.Key), Data = new double?[data.DataHeader.Count] };
                foreach (var m in sample)
                {
                    var first = sources.IndexOf((m.Tags?.Host ?? "", m.Tags == null ? "" : Context(m.Tags))) * Values.Length;
                    for (int i = 0; i < Values.Length; i++)
                    {
                        record.Data[first + i] = Values[i].Value(m.Fields);
                    }
                }
                data.Data.Add(record);
            }

            if (data.Data.Count > 0)
            {
                data.TimeRange.StartTimeUtc = data.Data.First().TimeStampUtc;
                data.TimeRange.LastTimeUtc = data.Data.Last().TimeStampUtc;
            }

            MetricStoreService.Instance.FillData(data, storeQuery);
            return data;
        }
    }

    internal sealed class CpuMetricStoreMonitor : MetricStoreMonitor<DtoCpuMetric, DtoMetricTags, DtoCpuFields>
    {
        protected override (string Name, Func<DtoCpuFields, double> Value)[] Values { get; } = { ("usage_idle", f => f.UsageIdle) };
    }

    internal sealed class MemoryMetricStoreMonitor : MetricStoreMonitor<DtoMemoryMetric, DtoMetricTags, DtoMemoryFields>
    {
        protected override (string Name, Func<DtoMemoryFields, double> Value)[] Values { get; } = { ("available", f => f.Available), ("total", f => f.Total) };
    }

    internal sealed class NetworkMetricStoreMonitor : MetricStoreMonitor<DtoNetworkMetric, DtoNetworkTags, DtoNetworkFields>
    {
        protected override (string Name, Func<DtoNetworkFields, double> Value)[] Values { get; } = { ("bytes_recv", f => f.BytesRecv), ("bytes_sent", f => f.BytesSent) };

        protected override string Context(DtoNetworkTags tags) => tags.Interface;
    }

    internal sealed class DiskIOMetricStoreMonitor : MetricStoreMonitor<DtoDiskIOMetric, DtoDiskIOTags, DtoDiskIOFields>
    {
        protected override (string Name, Func<DtoDiskIOFields, double> Value)[] Values { get; } =
            { ("read_bytes", f => f.ReadBytes), ("write_bytes", f => f.WriteBytes), ("reads", f => f.ReadIops), ("writes", f => f.WriteIops) };

        protected override string Context(DtoDiskIOTags tags) => tags.Name;
    }
}
