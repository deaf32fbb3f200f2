/*
 * Runs every injected metric processor over every metric, changing the metrics in place. All
 * processors are applied to one metric before the next metric starts. Because they run in list
 * order, a later processor sees the changes made by earlier ones.
 */
using System.Collections.Generic;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services
{
    internal sealed class MetricProcessorManager : IMetricProcessorManager, IEnumerable<IMetricProcessor>
    {
        private readonly List<IMetricProcessor> _processors;
        public int Count => _processors.Count;

        public MetricProcessorManager(IEnumerable<IMetricProcessor> processors)
        {
            // The list keeps the injected order, which with the dependency injection container
            // follows the registration order in WebServiceConfigurator.
            _processors = new List<IMetricProcessor>(processors);
        }

        public void ProcessMetrics(IEnumerable<TelegrafMetric> metrics)
        {
            foreach (var metric in metrics)
            {
                foreach (var processor in _processors)
                {
                    processor.ProcessMetric(metric);
                }
            }
        }

        #region IEnumerable

        public IEnumerator<IMetricProcessor> GetEnumerator()
        {
            return _processors.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _processors.GetEnumerator();
        }

        #endregion
    }
}
