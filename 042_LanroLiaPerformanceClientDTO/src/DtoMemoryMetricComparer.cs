/*
 * Defines equality for memory metrics by timestamp, host and plugin name, so readings that differ
 * only in Available or Total count as the same. GetHashCode combines those same three values.
 * Default is the only instance.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Performance.Client.DTO
{
    public sealed class DtoMemoryMetricComparer : IEqualityComparer<DtoMemoryMetric>
    {
        private DtoMemoryMetricComparer()
        {
            
        }

        public static DtoMemoryMetricComparer Default { get; } = new();


        public bool Equals(DtoMemoryMetric? x, DtoMemoryMetric? y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;
            // The null-conditional accesses let a metric whose Tags is null match another whose
            // Tags is null.
            return x.Timestamp == y.Timestamp
                   && x.Tags?.Host == y.Tags?.Host
                   && x.Tags?.PluginName == y.Tags?.PluginName;
        }

        public int GetHashCode([DisallowNull] DtoMemoryMetric obj)
        {
            if (obj is null)
                return 0;
            return HashCode.Combine(obj.Timestamp, obj.Tags?.Host, obj.Tags?.PluginName);
        }
    }
}
