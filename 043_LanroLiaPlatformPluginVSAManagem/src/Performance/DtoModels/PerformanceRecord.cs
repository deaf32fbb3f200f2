/*
 * Carries one performance sample: its UTC timestamp and a nullable value per data column, where
 * null marks a missing reading.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanroLia.Platform.Plugin.VSAManagement.Performance.DtoModels
{
    [Serializable]
    [DataContract]
    public class PerformanceRecord
    {
        [JsonConverter(typeof(JsonUnixDateTimeConverter))]
        [DataMember]
        public DateTime TimeStampUtc;

        [DataMember]
        public double?[] Data;
    }
}
