/*
 * Holds the UTC start and end of the returned data. LastTimeUtc is serialized under the member
 * name EndTimeUtc, not under its own name.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance.DtoModels
{
    [Serializable]
    [DataContract]
    public class PerformanceTimeRange
    {
        [JsonConverter(typeof(JsonUnixDateTimeConverter))]
        [DataMember]
        public DateTime StartTimeUtc;

        [JsonConverter(typeof(JsonUnixDateTimeConverter))]
        [DataMember(Name = "EndTimeUtc")]
        public DateTime LastTimeUtc;
    }
}
