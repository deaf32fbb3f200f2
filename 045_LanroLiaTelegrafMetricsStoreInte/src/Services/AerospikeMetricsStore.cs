/*
 * Turns a batch of TelegrafMetric objects into performance-client DTOs and sends them in one call.
 * SaveMetrics asks the id generator for an id, maps only PerfMetric entries through the models
 * mapper and puts the id on each DTO. Events are dropped without logging, and any other type is
 * logged as a warning. When the batch holds at least one DTO, SavePerfMetrics makes a single
 * client call, logs the count, and logs then rethrows any failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Performance.Client;
using LanroLia.Performance.Client.DTO;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Helpers;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services
{
    internal sealed class AerospikeMetricsStore : IMetricsStore
    {
        private readonly IModelsMapper _modelsMapper;
        private readonly IPerformanceClient _perfClient;
        private readonly IMetricIdGenerator _metricIdGenerator;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        public AerospikeMetricsStore(IModelsMapper modelsMapper, IPerformanceClient perfClient, IMetricIdGenerator metricIdGenerator)
        {
            _modelsMapper = modelsMapper;
            _perfClient = perfClient;
            _metricIdGenerator = metricIdGenerator;
        }

        public void SaveMetrics(IEnumerable<TelegrafMetric> metrics)
        {
            var perfMetrics = new List<DtoMetricInternal>();
            foreach (var metric in metrics)
            {
                // Called for every metric before its type is checked; only PerfMetric entries keep
                // the id.
                var id = _metricIdGenerator.GenerateId(metric);
                switch (metric.Type)
                {
                    // Events produce no DTO, so they never reach the performance client through
                    // this store.
                    case TelegrafMetricType.Event:
                        break;
                    case TelegrafMetricType.PerfMetric:
                        var measuresPerfMetric = _modelsMapper.Map<DtoMetricInternal>(metric);
                        measuresPerfMetric.Id = id;
                        perfMetrics.Add(measuresPerfMetric);
                        break;
                    default:
                        _logger.Warn("Metric skipped. Unknown type. Metric: {@metric}", metric);
                        break;
                }
            }

            // A batch with no PerfMetric entries, including an empty sequence, returns here
            // without a client call.
            if (perfMetrics.Count == 0)
            {
                _logger.Debug($"No metrics to save.");
                return;
            }

            SavePerfMetrics(perfMetrics);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void SavePerfMetrics(List<DtoMetricInternal> perfMetrics)
        {
            if (perfMetrics.Count > 0)
            {
                try
                {
                    _perfClient.SaveMetrics(perfMetrics);
                    _logger.Info($"Performance metrics saved. Count: {perfMetrics.Count}");
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to save performance metrics.", nameof(SavePerfMetrics));

                    // The whole batch goes in one call, so on failure the Info line is not written
                    // and the caller gets the original exception.
                    throw;
                }
            }
            else
            {
                _logger.Debug("No performance metrics to save.");
            }
        }
    }
}
