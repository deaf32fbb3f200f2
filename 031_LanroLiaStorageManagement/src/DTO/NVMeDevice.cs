/*
 * Holds one NVMe device entry read from JSON with PascalCase keys, plus NvmeDiskState, a bare pair
 * of disk name and state with no JSON mapping.
 */
using Newtonsoft.Json;

namespace LanroLia.Storage.Management.DTO
{
    [Serializable]
    public class NVMeDevice
    {
        /// <summary>
        /// The key is NameSpace while the property is Namespace; the attribute fixes the exact key
        /// that is written.
        /// </summary>
        [JsonProperty("NameSpace")]
        public int Namespace { get; set; }

        [JsonProperty("DevicePath")]
        public string DevicePath { get; set; } = string.Empty;

        [JsonProperty("Firmware")]
        public string Firmware { get; set; } = string.Empty;

        [JsonProperty("Index")]
        public int Index { get; set; }

        [JsonProperty("ModelNumber")]
        public string ModelNumber { get; set; } = string.Empty;

        [JsonProperty("ProductName")]
        public string ProductName { get; set; } = string.Empty;

        [JsonProperty("SerialNumber")]
        public string SerialNumber { get; set; } = string.Empty;

        [JsonProperty("UsedBytes")]
        public long UsedBytes { get; set; }

        [JsonProperty("MaximumLBA")]
        public long MaximumLBA { get; set; }

        [JsonProperty("PhysicalSize")]
        public long PhysicalSize { get; set; }

        [JsonProperty("SectorSize")]
        public long SectorSize { get; set; }
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Newtonsoft uses the property names themselves as keys.
    /// </summary>
    public class NvmeDiskState
    {
        public string DiskName { get; set; } = string.Empty;

        public string State { get; set; } = string.Empty;
    }
}
