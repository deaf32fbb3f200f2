/*
 * Wraps the JSON Devices array; Devices stays null if that key is absent.
 */
using Newtonsoft.Json; 

namespace LanroLia.Storage.Management.DTO
{
    [Serializable]
    public class NVMeDevices
    {
        [JsonProperty("Devices")]
        public List<NVMeDevice> Devices { get; set; }
    }
}
