/*
 * Buffers resampled metrics per configured table and writes each table's buffer to the performance
 * client in one request per flush. Resamplers call SaveSample as their windows close. The store
 * maps each metric to the client's DTO, assigns its id and queues it under the table named by the
 * resampler's GroupId. Flush, called by the manager after each batch, sends every non-empty queue
 * and clears it only on success. Both methods lock the same dictionary, so saves wait while a
 * flush is sending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Extensions.Options;
using NLog;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Log;
using LanroLia.Performance.Client;
using LanroLia.Performance.Client.DTO;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Helpers;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling
{
    internal sealed class AerospikeMetricSampleStore : IMetricSampleStore
    {
        /// <summary>
        /// Starting capacity for each table queue; queues grow past it as needed, up to the
        /// eviction limit.
        /// </summary>
        private static readonly int InitBufferCapacity = 256;
        /// <summary>
        /// With the loop in SaveSample, a queue holds at most 131071 entries: once adding one
        /// brings the count to 131072, the oldest is dropped.
        /// </summary>
        private static readonly int MaxBufferCapacity = 128 * 1024;

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly MetricResamplerOptions _options;
        private readonly IPerformanceClient _perfClient;
        private readonly IModelsMapper _modelsMapper;
        private readonly IMetricIdGenerator _metricIdGenerator;
        private readonly Dictionary<string, MetricResamplerOptions.TableOptions> _tables;
        /// <summary>
        /// Both dictionaries are keyed by table name, so Flush finds a queue's options under the
        /// same key.
        /// </summary>
        private readonly Dictionary<string, Queue<DtoMetricInternal>> _buffers;

        public AerospikeMetricSampleStore(IOptions<MetricResamplerOptions> options, IPerformanceClient perfClient, IModelsMapper modelsMapper, IMetricIdGenerator metricIdGenerator)
        {
            _options = options.Value ?? throw new ArgumentNullException(nameof(options));
            _perfClient = perfClient;
            _modelsMapper = modelsMapper;
            _metricIdGenerator = metricIdGenerator;
            _tables = _options.Tables.ToDictionary(k => k.Name);
            _buffers = _options.Tables.ToDictionary(k => k.Name, _ => new Queue<DtoMetricInternal>(InitBufferCapacity));
            // Each table is its own set, queried by timestamp range, so each gets its own indexes.
            foreach (var table in _options.Tables)
                _perfClient.CreateSecondaryIndexes(table.Name);
        }


        public void SaveSample(IMetricResampler resampler, TelegrafMetric metric)
        {
            // GroupId is used as the table name, since the manager builds resamplers with a table
            // name as their group.
            if (!_buffers.TryGetValue(resampler.GroupId, out var buffer))
            {
                _logger.Error("Table '{0}' not found. Metric was skipped.", resampler.GroupId);
                return;
            }
            // Mapping and id generation happen before taking the lock; only the enqueue and the
            // eviction are serialized with Flush.
            var gaugeMetric = _modelsMapper.Map<DtoMetricInternal>(metric);
            gaugeMetric.Id = _metricIdGenerator.GenerateId(metric);
            lock (_buffers)
            {
                buffer.Enqueue(gaugeMetric);
                while (buffer.Count >= MaxBufferCapacity)
                {
                    //Start evicting oldest metrics if buffer overflowed
                    buffer.Dequeue();
                }
            }
        }

        public void Flush()
        {
            lock (_buffers)
            {
                foreach (var bufferInfo in _buffers.Where(i => i.Value.Count > 0))
                {
                    var options = _tables[bufferInfo.Key];
                    var buffer = bufferInfo.Value;
                    FlushTableBuffer(options, buffer);
                }
            }
        }

        private void FlushTableBuffer(MetricResamplerOptions.TableOptions options, Queue<DtoMetricInternal> buffer)
        {
            try
            {
                var request = new SaveMetricsRequest()
                {
                    TableName = options.Name,
                    RecordTtl = options.Ttl,
                    Metrics = buffer
                };
                var perfMetric = Stopwatch.StartNew();
                _perfClient.SaveMetrics(request);
                perfMetric.Stop();
                _logger.Debug("Table flushed. [Table='{0}',Count='{1}',Time='{2:F5} sec']", options.Name, buffer.Count,
                    perfMetric.Elapsed.TotalSeconds);
                // Cleared only after SaveMetrics returns; if it throws, the queued metrics stay
                // and are sent again, together with anything added since, on the next Flush.
                buffer.Clear();
            }
            catch (Exception e)
            {
                // Share of the eviction limit in use, e.g. 65536 queued gives 0.50, showing how
                // close a table is to losing its oldest samples.
                var fullness = (double)buffer.Count / MaxBufferCapacity;
                _logger.LogError(e, 
                    $"Failed to flush table buffer. " + 
                    $"[Table='{options.Name}',Count='{buffer.Count}',Capacity='{MaxBufferCapacity}',Fullness='{fullness:F2}']");
            }
        }
    }
}
