/*
 * Defines equality for CPU metrics by timestamp, host and plugin name, ignoring field values.
 * GetHashCode combines the same three values, so equal metrics always hash alike. Default is the
 * only instance, because the constructor is private.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Performance.Client.DTO
{
    public sealed class DtoCpuMetricComparer : IEqualityComparer<DtoCpuMetric>
    {
        private DtoCpuMetricComparer()
        {
            
        }

        public static DtoCpuMetricComparer Default { get; } = new();

        public bool Equals(DtoCpuMetric? x, DtoCpuMetric? y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;
            // Two samples at Timestamp 1000 from the same host and plugin but with different
            // UsageIdle values are equal. If both Tags are null, the timestamp alone decides.
            return x.Timestamp == y.Timestamp
                   && x.Tags?.Host == y.Tags?.Host
                   && x.Tags?.PluginName == y.Tags?.PluginName;
        }

        public int GetHashCode([DisallowNull] DtoCpuMetric obj)
        {
            if (obj is null)
                return 0;
            return HashCode.Combine(obj.Timestamp, obj.Tags?.Host, obj.Tags?.PluginName);
        }
    }
}
