/*
 * Converts the listed fields of each metric between integer and floating point before passing the
 * metric to an inner resampler, and leaves other fields as they are. It keeps no per-metric state,
 * so Initialize is forwarded unchanged. The manager uses it only to turn integer gauges into
 * doubles, which MetricResampler reads as double.
 */
using System;
using NLog;
using LanroLia.Common.Log;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Models;
using LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling
{
    internal sealed class MetricFieldTypeConverter : IMetricResampler
    {
        private readonly IMetricResampler _resampler;
        private readonly string[] _fieldNames;
        private readonly MetricResamplerOptions.FieldDataType _convertFrom;
        private readonly MetricResamplerOptions.FieldDataType _convertTo;
        private int _passedCount;

        public string Id => _resampler.Id;
        public string GroupId => _resampler.GroupId;

        public MetricFieldTypeConverter(
            IMetricResampler resampler, string[] fieldNames,
            MetricResamplerOptions.FieldDataType convertFrom = MetricResamplerOptions.FieldDataType.Integer,
            MetricResamplerOptions.FieldDataType convertTo = MetricResamplerOptions.FieldDataType.Float)
        {
            _resampler = resampler ?? throw new ArgumentNullException(nameof(resampler));
            if (fieldNames == null || fieldNames.Length == 0)
                throw new ArgumentException("At least one field name must be defined.", nameof(_fieldNames));
            // Equal source and target types would leave every value unchanged, so they are
            // rejected.
            if (convertFrom == convertTo)
                throw new ArgumentException($"{nameof(convertFrom)} and {nameof(convertTo)} have the same value '{convertTo}'.");

            _fieldNames = fieldNames;
            _convertFrom = convertFrom;
            _convertTo = convertTo;
        }

        public void Initialize(TelegrafMetric metric) => _resampler.Initialize(metric);

        public void AddSample(TelegrafMetric metric)
        {
            // Converted values go into a clone rather than the incoming metric, which the manager
            // also sends to the resamplers of other tables.
            var newMetric = metric.Clone();
            foreach (var fieldName in _fieldNames)
            {
                // Integer fields become doubles; otherwise doubles become Int64 through
                // Convert.ToInt64, which rounds to the nearest integer with ties to even, so 2.5
                // gives 2 and 3.5 gives 4.
                if (_convertFrom == MetricResamplerOptions.FieldDataType.Integer)
                    newMetric.Fields[fieldName] = Convert.ToDouble(metric.GetInt64Field(fieldName));
                else
                    newMetric.Fields[fieldName] = Convert.ToInt64(metric.GetDoubleField(fieldName));
            }
            ++_passedCount;
            _resampler.AddSample(newMetric);
        }


        public override string ToString() => $"{nameof(MetricFieldTypeConverter)}: {_convertFrom} -> {_convertTo}";
    }
}
