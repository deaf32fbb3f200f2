/*
 * Holds the largest and smallest value seen in one performance data column.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance.DtoModels
{
    [Serializable]
    [DataContract]
    public class PerformanceValuesRange
    {
        [DataMember]
        public double MaxValue;

        [DataMember]
        public double MinValue;
    }
}
