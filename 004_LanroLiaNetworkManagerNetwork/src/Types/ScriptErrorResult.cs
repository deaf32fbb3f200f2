/*
 * Maps the JSON keys of an error report; the customData key lands in ErrorData.
 */
using Newtonsoft.Json;

namespace LanroLia.NetworkManager.Network.Types
{
    public class ScriptErrorResult
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("customData")]
        public string ErrorData { get; set; }
    }
}
