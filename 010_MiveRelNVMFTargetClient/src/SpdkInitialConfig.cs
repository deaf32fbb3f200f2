/*
 * Newtonsoft.Json maps these classes onto the config's JSON keys: a subsystems array, each entry
 * naming one subsystem and listing its method calls, and each call carrying a params object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Spdk.Client;

/// <summary>
/// Configuration the SPDK target starts with: per subsystem the RPC calls that build it.
/// </summary>
public class SpdkInitialConfig
{
    [JsonProperty("subsystems")]
    public List<SpdkSubsystemConfig> Subsystems { get; set; } = new List<SpdkSubsystemConfig>();
}

public class SpdkSubsystemConfig
{
    [JsonProperty("subsystem")]
    public string Name { get; set; }

    [JsonProperty("config")]
    public List<SpdkConfigMethod> Config { get; set; } = new List<SpdkConfigMethod>();
}

public class SpdkConfigMethod
{
    [JsonProperty("method")]
    public string Method { get; set; }

    [JsonProperty("params")]
    public SpdkConfigMethodParams Params { get; set; }
}

public class SpdkConfigMethodParams
{
    /// <summary>
    /// Only name and core_mask are modelled, and Newtonsoft ignores unknown members by default, so
    /// other params keys in a config are dropped when it is read.
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("core_mask")]
    public string CoreMask { get; set; }
}
