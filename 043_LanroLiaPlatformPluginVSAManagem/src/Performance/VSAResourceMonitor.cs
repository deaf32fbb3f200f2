/*
 * Routes a performance query to one of four resource monitors (disk, CPU, memory, network), chosen
 * by resource-group name. The constructor fills the lookup once. Query lowercases the requested
 * name, rejects an empty or unknown name with ArgumentException, and passes the host id and query
 * to the matching monitor.
 */
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;

using NLog;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    internal class VSAResourceMonitor : IVSAResourceMonitor
    {
        #region Instance fields

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keys are the lowercase ResourceGroups constants, which is why Query lowercases its input
        /// before the lookup.
        /// </summary>
        private Dictionary<string, VSAResourceUsageMonitor> _monitorUnits = new Dictionary<string, VSAResourceUsageMonitor>();

        #endregion

        #region Constructors

        public VSAResourceMonitor()
        {
            InitializeResourceMonitors();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Matching ignores case, so "CPU" and "cpu" both reach the CPU monitor.
        /// </summary>
        public DtoNodePerformance Query(
            string hostId,
            string resourceGroup,
            DtoPerformanceDataQuery query)
        {
            if (string.IsNullOrEmpty(resourceGroup))
                throw new ArgumentException(
                    "Query for native performance counters not supported.");

            var rgname = resourceGroup.ToLowerInvariant();

            if (!_monitorUnits.ContainsKey(rgname))
                throw new ArgumentException(
                    $"Resource group [Name:'{resourceGroup}'] not found.");

            return _monitorUnits[rgname]?.Query(hostId, query);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Each group can be added only once, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private void InitializeResourceMonitors()
        {
            _monitorUnits.Add(ResourceGroups.Storage, new DiskIOMetricStoreMonitor());

            _monitorUnits.Add(ResourceGroups.Cpu, new CpuMetricStoreMonitor());

            _monitorUnits.Add(ResourceGroups.Memory, new MemoryMetricStoreMonitor());

            _monitorUnits.Add(ResourceGroups.Network, new NetworkMetricStoreMonitor());
        }

        #endregion
    }
}
