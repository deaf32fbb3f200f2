using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance.DtoModels
{
    /// <summary>
    /// Collections and the time range start non-null, so a response missing those fields still maps
    /// without null checks.
    /// </summary>
    public class NodePerformance
    {
        /// <summary>
        /// Node name
        /// </summary>
        public string HostGroupName { get; set; }

        /// <summary>
        /// Range information
        /// </summary>
        [DataMember]
        public PerformanceTimeRange TimeRange { get; set; } = new PerformanceTimeRange();

        /// <summary>
        /// Columns information
        /// </summary>
        [DataMember]
        public List<PerformanceDataColumnInfo> DataHeader { get; set; } = new List<PerformanceDataColumnInfo>();

        /// <summary>
        /// Performance data records
        /// </summary>
        [DataMember]
        public List<PerformanceRecord> Data { get; set; } = new List<PerformanceRecord>();
    }
}
