using Newtonsoft.Json;
using Spdk.Client.Models;

namespace Spdk.Client;

/// <summary>
/// Status report printed by a helper script; Result carries the payload as JSON text.
/// </summary>
public class ResultOutput
{
    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("status")]
    public ExecutionStatus Status { get; set; }

    [JsonProperty("result")]
    public string Result { get; set; }
}
