/*
 * Serializable shape of a node's performance data: a time range, a header of column descriptions
 * and timestamped records. Each record's Data array is positional. A header entry's DataIndex
 * gives the array slot that holds its column. All members are public fields, which [DataMember]
 * serializes like properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance
{
    /// <summary>
    /// Performance data of a node for one resource group (DtoNodePerformance): the time range,
    /// the column descriptions and the records.
    /// </summary>
    [DataContract]
    public class NodePerformance : ModelObject
    {
        [DataMember(Name = "nodeName")]
        public string NodeName;

        [DataMember(Name = "timeRange")]
        public PerformanceTimeRange TimeRange;

        [DataMember(Name = "dataHeader")]
        public List<PerformanceDataColumnInfo> DataHeader;

        [DataMember(Name = "data")]
        public List<PerformanceRecord> Data;
    }

    [DataContract]
    public class PerformanceRecord
    {
        [DataMember(Name = "timeStampUtc")]
        public DateTime TimeStampUtc;

        /// <summary>
        /// Example: with header entries at DataIndex 0 and 1, Data [12.5, null] gives 12.5 for the
        /// first column and no value for the second.
        /// </summary>
        [DataMember(Name = "data")]
        public double?[] Data;
    }

    [DataContract]
    public class PerformanceTimeRange
    {
        [DataMember(Name = "startTimeUtc")]
        public DateTime StartTimeUtc;

        [DataMember(Name = "lastTimeUtc")]
        public DateTime LastTimeUtc;
    }

    [DataContract]
    public class PerformanceDataColumnInfo
    {
        [DataMember(Name = "name")]
        public string Name;

        /// <summary>
        /// The position in each PerformanceRecord.Data array that holds this column's values.
        /// </summary>
        [DataMember(Name = "dataIndex")]
        public int DataIndex;

        [DataMember(Name = "context")]
        public string Context;

        [DataMember(Name = "node")]
        public string Node;

        [DataMember(Name = "valuesRange")]
        public PerformanceValuesRange ValuesRange;
    }

    [DataContract]
    public class PerformanceValuesRange
    {
        [DataMember(Name = "maxValue")]
        public double MaxValue;

        [DataMember(Name = "minValue")]
        public double MinValue;
    }
}
