/*
 * Maps one block device entry from JSON onto named properties through Newtonsoft, with each
 * JsonProperty attribute giving the lowercase key read for that property. Size stays a string, so
 * the JSON text is kept as it is and is not parsed into a number.
 */
using System;
using Newtonsoft.Json;

namespace LanroLia.Storage.Management.DTO
{
    [Serializable]
    public class PhysicalDisk
    {
        [JsonProperty("kname")]
        public string Name { get; set; }
        [JsonProperty("fstype")]
        public string FileSystemType { get; set; }
        [JsonProperty("size")]
        public string Size { get; set; }
        [JsonProperty("mountpoint")]
        public string MountPoint { get; set; }
        [JsonProperty("label")]
        public string Label { get; set; }
        [JsonProperty("model")]
        public string Model { get; set; }
        [JsonProperty("rota")]
        public bool Rota { get; set; }
        [JsonProperty("path")]
        public string Path { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("state")]
        public string State { get; set; }
    }
}
