using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance.DtoModels
{
    /// <summary>
    /// Information about data column
    /// </summary>
    [Serializable]
    [DataContract]
    public class PerformanceDataColumnInfo
    {
        /// <summary>
        /// Column name
        /// </summary>
        [DataMember]
        public string Name;

        /// <summary>
        /// Column data index
        /// </summary>
        [DataMember]
        public int DataIndex;

        /// <summary>
        /// Data context
        /// </summary>
        [DataMember]
        public string Context = "";

        /// <summary>
        /// Data node
        /// </summary>
        [DataMember]
        public string Node = "";

        /// <summary>
        /// Column values range
        /// </summary>
        [DataMember]
        public PerformanceValuesRange ValuesRange = new PerformanceValuesRange();
    }
}
