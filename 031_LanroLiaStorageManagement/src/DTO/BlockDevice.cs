/*
 * Describes one block device read from JSON. Each property is bound by JsonProperty to its source
 * key, and several keys (maj:min, min-io, disc-gran and others) are not valid C# identifiers, so
 * they could not be matched by property name. Devices nest through Children, so a disk and
 * everything under it deserialize as one tree of this same type. The class only holds what
 * Newtonsoft reads in; nothing here parses or checks the values.
 */
using Newtonsoft.Json;

namespace LanroLia.Storage.Management.DTO
{
    [Serializable]
    public class BlockDevice
    {
        [JsonProperty("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("kname")]
        public string Kname { get; set; } = string.Empty;

        [JsonProperty("maj:min")]
        public string MajMin { get; set; } = string.Empty;

        /// <summary>
        /// Nullable, so a device whose JSON has null here deserializes without error.
        /// </summary>
        [JsonProperty("fstype")]
        public string? Fstype { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; } = string.Empty;

        [JsonProperty("mountpoint")]
        public string? Mountpoint { get; set; }

        [JsonProperty("label")]
        public string? Label { get; set; }

        [JsonProperty("uuid")]
        public string? Uuid { get; set; }

        [JsonProperty("ro")]
        public bool Ro { get; set; }

        [JsonProperty("rm")]
        public bool Rm { get; set; }

        [JsonProperty("model")]
        public string? Model { get; set; }

        [JsonProperty("serial")]
        public string? Serial { get; set; }

        [JsonProperty("size")]
        public long SizeBytes { get; set; }

        /// <summary>
        /// Both filesystem sizes are long?, so a JSON null reads in as null, while SizeBytes above
        /// is a plain long.
        /// </summary>
        [JsonProperty("fssize")]
        public long? FSSizeBytes { get; set; }

        [JsonProperty("fsavail")]
        public long? FreeBytes { get; set; }

        [JsonProperty("state")]
        public string? State { get; set; }

        [JsonProperty("owner")]
        public string? Owner { get; set; }

        [JsonProperty("group")]
        public string? Group { get; set; }

        [JsonProperty("mode")]
        public string? Mode { get; set; }

        [JsonProperty("hctl")]
        public string HCTL { get; set; } = string.Empty;

        [JsonProperty("min-io")]
        public long MinIO { get; set; }

        [JsonProperty("opt-io")]
        public long OptIO { get; set; }

        [JsonProperty("phy-sec")]
        public long PhySec { get; set; }

        [JsonProperty("log-sec")]
        public long LogSec { get; set; }

        [JsonProperty("rota")]
        public bool Rota { get; set; }

        [JsonProperty("tran")]
        public string? Tran { get; set; }

        [JsonProperty("sched")]
        public string? Sched { get; set; }

        [JsonProperty("rq-size")]
        public long RqSize { get; set; }

        [JsonProperty("type")]
        public string? Type { get; set; }

        [JsonProperty("disc-aln")]
        public long DiscAln { get; set; }

        [JsonProperty("disc-gran")]
        public long DiscGran { get; set; }

        [JsonProperty("disc-max")]
        public long DiscMax { get; set; }

        [JsonProperty("disc-zero")]
        public bool DiscZero { get; set; }

        [JsonProperty("partuuid")]
        public string? PartUuid { get; set; }

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft binds it by its own name and it takes no value from
        /// any of the keys above.
        /// </summary>
        public string? Origin { get; set; }

        /// <summary>
        /// Null, not empty, when the key is missing; the tree ends at devices with no children.
        /// </summary>
        [JsonProperty("children")]
        public List<BlockDevice>? Children { get; set; }
    }
}
