using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance.DtoModels
{
    /// <summary>
    /// Data query object
    /// </summary>
    internal class PerformanceDataQuery
    {
        /// <summary>
        /// Requested counter names list
        /// </summary>
        [DataMember(Name = "counterNames")]
        public string[] CounterNames { get; set; }

        /// <summary>
        /// Resource (host or virtual machine) name which data requested. If resource name is nullptr - a list of resources will be returned.
        /// </summary>
        [DataMember(Name = "resourceName")]
        public string ResourceName { get; set; }

        /// <summary>
        /// Start time of requested time range
        /// </summary>
        [JsonConverter(typeof(JsonUnixDateTimeConverter))]
        [DataMember(Name = "startTimeUtc")]
        public DateTime StartTimeUtc { get; set; }

        /// <summary>
        /// End time of requested time range
        /// </summary>
        [JsonConverter(typeof(JsonUnixDateTimeConverter))]
        [DataMember(Name = "endTimeUtc")]
        public DateTime EndTimeUtc { get; set; }

        /// <summary>
        /// Range type for sample
        /// </summary>
        [DataMember(Name = "samplingRange")]
        public string SamplingRange { get; set; }

        /// <summary>
        /// Sampling factor.
        /// </summary>
        [DataMember(Name = "samplingFactor")]
        public int SamplingFactor { get; set; } = 1;
    }
}
