/*
 * Performance data for a node: a query names counters, a resource, a time window and sampling,
 * while the reply holds a column header and timestamped rows of nullable values over a time range.
 */
using System;
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Performance
{
    public class DtoNodePerformance : DtoBase
    {
        public string NodeName;

        /// <summary>
        /// The time range and both lists start as new instances, so a fresh reply is empty rather
        /// than null.
        /// </summary>
        public DtoPerformanceTimeRange TimeRange = new DtoPerformanceTimeRange();

        public List<DtoPerformanceDataColumnInfo> DataHeader = new List<DtoPerformanceDataColumnInfo>();

        public List<DtoPerformanceRecord> Data = new List<DtoPerformanceRecord>();
    }

    public class DtoPerformanceRecord
    {
        public DateTime TimeStampUtc;
        /// <summary>
        /// Nullable entries let a row hold no value for a column.
        /// </summary>
        public double?[] Data;
    }

    public class DtoPerformanceTimeRange
    {
        public DateTime StartTimeUtc;
        public DateTime LastTimeUtc;
    }

    public class DtoPerformanceDataQuery : DtoBase
    {
        public DtoTimePeriod Period;

        public string[] CounterNames;
        public DateTime FromTimeUtc;
        public DateTime ToTimeUtc;
        public string ResourceName;
        /// <summary>
        /// Defaults to 1 when not set.
        /// </summary>
        public int SamplingFactor = 1;
        public string SamplingRange;
    }

    public class DtoPerformanceValuesRange
    {
        /// <summary>
        /// Holds only a maximum and a minimum value.
        /// </summary>
        public double MaxValue;
        public double MinValue;
    }
}
