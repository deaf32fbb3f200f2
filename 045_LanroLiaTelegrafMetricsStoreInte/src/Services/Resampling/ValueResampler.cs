/*
 * Collects one field's values for the open window and returns their mean.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling
{
    internal sealed class ValueResampler
    {
        private readonly List<double> _samples = new List<double>();

        public int Count => _samples.Count;
        public bool IsEmpty => _samples.Count == 0;

        public void AddSample(double value) => _samples.Add(value);
        public double Resample()
        {
            // Enumerable.Average throws on an empty list; MetricResampler only resamples windows
            // that already hold their opening sample.
            var tmp = _samples.Average();
            return tmp;
        }
        public void Clear() => _samples.Clear();

        public override string ToString() => $"{nameof(ValueResampler)}[{Count}]";
    }
}
