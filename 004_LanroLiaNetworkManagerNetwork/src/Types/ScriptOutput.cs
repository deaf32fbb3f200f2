/*
 * Wraps a JSON reply holding a type, an execution status and a raw JArray result whose items are
 * not converted here.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace LanroLia.NetworkManager.Network.Types
{
    public class ScriptOutput
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("status")]
        public ExecutionStatus Status { get; set; }
        [JsonProperty("result")]
        public JArray Result { get; set; }
    }
}
