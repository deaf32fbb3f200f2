/*
 * Configuration models bound by CommandExecutorFactory, the JSON envelope in which client failures
 * are reported, and the parameters for starting the service.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spdk.Client.CommandExecutor;

namespace Spdk.Client.Models;

public class SshData
{
    public string Ip { get; set; }

    [ConfigurationKeyName("user")] public string Username { get; set; }
    public string Password { get; set; }
}

/// <summary>
/// Bound from NvmfTarget:NVMFTargetClient. The key renames place the SSH user at
/// CommandExecutor:ssh:user under that section.
/// </summary>
public class NvmfTargeClientSettings
{
    [ConfigurationKeyName("CommandExecutor")]
    public CommandExecutorSettings CommandExecutorSettings { get; set; }
}

public class CommandExecutorSettings
{
    public CommandExecuteTypeEnum Type { get; set; }

    [ConfigurationKeyName("ssh")] public SshData SshData { get; set; }
}

public class ScriptErrorResult
{
    [JsonProperty("request")]
    public JObject Request { get; set; }

    [JsonProperty("message")]
    public JObject Message { get; set; }

    [JsonProperty("other_message")]
    public string OtherMessage { get; set; }

    [JsonProperty("code")]
    public int Code { get; set; }
}

/// <summary>
/// Failure envelope: a fixed type tag, a status, and an array holding one ScriptErrorResult.
/// </summary>
public class ScriptOutput
{
    [JsonProperty("type")]
    public string Type { get; set; } = "Status.1.0";

    [JsonProperty("status")]
    public ExecutionStatus Status { get; set; }

    [JsonProperty("result")]
    public JArray Result { get; set; }

    public string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
}

/// <summary>
/// ScriptsPath is the folder holding the scripts, and ServicePath is passed to every script as its
/// first argument. AllocateMemoryInMb goes only to initialize_service.sh.
/// </summary>
public class ServiceInitParams
{
    public string ScriptsPath { get; set; }
    public string ServicePath { get; set; }
    public long AllocateMemoryInMb { get; set; }
}
