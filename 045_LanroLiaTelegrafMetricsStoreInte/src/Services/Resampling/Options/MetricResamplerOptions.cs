/*
 * Configuration model for resampling: tables name the output sets with their flush interval and
 * record TTL, and plugins list which fields are resampled and how each field is read.
 */
using LanroLia.Common.Configuration;

namespace LanroLia.Telegraf.MetricsStore.InterfaceProvider.Services.Resampling.Options
{
    internal sealed class MetricResamplerOptions
    {
        internal sealed class TableOptions
        {
            public string Name { get; set; }
            /// <summary>
            /// Window length in the same units as metric timestamps, since MetricResampler compares
            /// it with timestamp differences.
            /// </summary>
            public int FlushInterval { get; set; }
            public int Ttl { get; set; }
        }

        internal sealed class PluginOptions
        {
            public string Name { get; set; }
            /// <summary>
            /// Name of a metric tag that splits a plugin's series into separate resamplers and
            /// selects fields by their TagValue.
            /// </summary>
            public string Tag { get; set; }
            public FieldOptions[] Fields { get; set; }
        }

        internal sealed class FieldOptions
        {
            public string Name { get; set; }
            public FieldType Type { get; set; }
            public FieldDataType DataType { get; set; }
            public string TagValue { get; set; }
        }

        internal enum FieldDataType
        {
            Integer = 0, 
            Float,
        }
        internal enum FieldType
        {
            /// <summary>
            /// Counter fields become the change per timestamp unit, S3Counter fields the value per
            /// timestamp unit, and Gauge fields, the default, are averaged as they are.
            /// </summary>
            Gauge = 0, Counter, S3Counter
        }

        public TableOptions[] Tables { get; set; }
        public PluginOptions[] Plugins { get; set; }
    }
}
