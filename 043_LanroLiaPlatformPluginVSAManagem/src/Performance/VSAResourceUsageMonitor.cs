/*
 * Base class for per-resource monitors: the public Query rejects a null query and then hands the
 * call to the subclass's QueryData, and each subclass supplies its own logger.
 */
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using NLog;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance
{
    internal abstract class VSAResourceUsageMonitor
    {
        #region Instance abstracts

        protected abstract ILogger Logger { get; }

        #endregion

        #region Instance members

        protected internal VSAResourceUsageMonitor()
        {

        }

        /// <summary>
        /// A null query throws.
        /// </summary>
        public DtoNodePerformance Query(string hostId,
            DtoPerformanceDataQuery query)
        {
            if (query == null)
                throw new ArgumentNullException($"Undefined query object passed.");

            // hostId is passed on without any check.
            return QueryData(hostId, query);
        }

        protected abstract DtoNodePerformance QueryData(
            string hostId,
            DtoPerformanceDataQuery query);

        #endregion
    }
}
