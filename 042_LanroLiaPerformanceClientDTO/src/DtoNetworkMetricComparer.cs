/*
 * Defines equality for network metrics by timestamp, host, plugin name and interface, ignoring
 * byte counts. GetHashCode combines the same four values, so equality and hashing agree.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Performance.Client.DTO
{
    public sealed class DtoNetworkMetricComparer : IEqualityComparer<DtoNetworkMetric>
    {

        private DtoNetworkMetricComparer()
        {
            
        }

        /// <summary>
        /// This is the only instance, because the constructor is private.
        /// </summary>
        public static DtoNetworkMetricComparer Default { get; } = new();
        
        public bool Equals(DtoNetworkMetric? x, DtoNetworkMetric? y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;
            // If Tags is null on both sides, every tag comparison matches. Such metrics are then
            // equal whenever their Timestamp values are equal.
            return x.Timestamp == y.Timestamp
                   && x.Tags?.Host == y.Tags?.Host
                   && x.Tags?.PluginName == y.Tags?.PluginName
                   && x.Tags?.Interface == y.Tags?.Interface;
        }

        public int GetHashCode([DisallowNull] DtoNetworkMetric obj)
        {
            if (obj is null)
                return 0;
            return HashCode.Combine(obj.Timestamp, obj.Tags?.Host, obj.Tags?.PluginName, obj.Tags?.Interface);
        }
    }
}
