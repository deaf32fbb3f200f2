/*
 * Defines equality for disk metrics by timestamp, host, plugin name and device, ignoring the Total
 * field. GetHashCode combines the same four values, keeping equal metrics in the same hash bucket.
 * Callers share the single Default instance.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Performance.Client.DTO
{
    public sealed class DtoDiskMetricComparer : IEqualityComparer<DtoDiskMetric>
    {
        private DtoDiskMetricComparer()
        {

        }

        public static DtoDiskMetricComparer Default { get; } = new();

        public bool Equals(DtoDiskMetric? x, DtoDiskMetric? y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;
            // Two metrics with identical Total but different Device values are unequal.
            return x.Timestamp == y.Timestamp
                   && x.Tags?.Host == y.Tags?.Host
                   && x.Tags?.PluginName == y.Tags?.PluginName
                   && x.Tags?.Device == y.Tags?.Device;
        }

        public int GetHashCode([DisallowNull] DtoDiskMetric obj)
        {
            // A null argument hashes to 0 even though the parameter is annotated DisallowNull.
            if (obj is null)
                return 0;
            return HashCode.Combine(obj.Timestamp, obj.Tags?.Host, obj.Tags?.PluginName, obj.Tags?.Device);
        }
    }
}
