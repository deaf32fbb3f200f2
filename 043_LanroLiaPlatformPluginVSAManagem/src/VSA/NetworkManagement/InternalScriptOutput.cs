/*
 * Maps the JSON printed by the network scripts: an execution status, a result payload and a type
 * string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanroLia.NetworkManager.Network.Types;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    public class InternalScriptOutput
    {
        [JsonProperty("status")]
        public ExecutionStatus Status { get; set; }

        //!!! Result can be JObject or JArray of JObject
        [JsonProperty("result")]
        public JToken? JsonResult { get; set; }

        /// <summary>
        /// Null when the payload is a single object or absent, so callers only see array results.
        /// </summary>
        [JsonIgnore]
        public JArray? Result => JsonResult as JArray;

        [JsonProperty("type")]
        public string Type { get; set; } = string.Empty;
    }
}
