/*
 * Defines equality for disk I/O metrics by timestamp, host, plugin name and the tag Name, ignoring
 * counter values. GetHashCode combines the same four values, so metrics that compare equal get
 * equal hashes.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Performance.Client.DTO
{
    public sealed class DtoDiskIOMetricComparer : IEqualityComparer<DtoDiskIOMetric>
    {
        private DtoDiskIOMetricComparer()
        {
            
        }

        /// <summary>
        /// This is the only instance, because the constructor is private.
        /// </summary>
        public static DtoDiskIOMetricComparer Default { get; } = new();

        public bool Equals(DtoDiskIOMetric? x, DtoDiskIOMetric? y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;
            // If Tags is null on both sides, every tag comparison matches and Timestamp alone
            // decides. If only one side is null, the comparisons fail unless the other side's
            // values are also null.
            return x.Timestamp == y.Timestamp
                   && x.Tags?.Host == y.Tags?.Host
                   && x.Tags?.PluginName == y.Tags?.PluginName
                   && x.Tags?.Name == y.Tags?.Name;
        }

        public int GetHashCode([DisallowNull] DtoDiskIOMetric obj)
        {
            if (obj is null)
                return 0;
            return HashCode.Combine(obj.Timestamp, obj.Tags?.Host, obj.Tags?.PluginName, obj.Tags?.Name);
        }
    }
}
