using LanroLia.Common.Data.Model;
using System;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    /// <summary>
    /// Filter for event log queries; both times are expected in UTC.
    /// </summary>
    public class EventDataQuery : ModelObject
    {
        /// <summary>
        /// Start time of query filter (UTC format)
        /// </summary>
        public DateTime StartTimeUtc { get; set; }

        /// <summary>
        /// End time of query filter (UTC format)
        /// </summary>
        public DateTime EndTimeUtc { get; set; }

        /// <summary>
        /// Log names to filter by
        /// </summary>
        public string[] LogNames { get; set; }

        /// <summary>
        /// Resource name to filter by
        /// </summary>
        public string ResourceName { get; set; }
    }
}
