using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;

/// <summary>
/// Network validation state constants.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum DtoNetworkValidationState
{
    /// <summary>
    /// Network config is valid.
    /// </summary>
    [EnumMember(Value =  "VALID")] Valid,

    /// <summary>
    /// Adapters have same IP.
    /// </summary>
    [EnumMember(Value =  "ADAPTERS_HAVE_SAME_IP")] AdaptersHaveSameIp,

    /// <summary>
    /// IP is already in use.
    /// </summary>
    [EnumMember(Value =  "IP_ALREADY_IN_USE")] IpAlreadyInUse,

    /// <summary>
    /// Unable to ping replication network.
    /// </summary>
    [EnumMember(Value =  "UNABLE_PING_REPLICATION_NETWORK")] UnablePingReplicationNetwork,

    /// <summary>
    /// Unable to ping any replication network.
    /// </summary>
    [EnumMember(Value =  "UNABLE_PING_ANY_REPLICATION_NETWORK")] UnablePingAnyReplicationNetwork,

    /// <summary>
    /// Only one data network is configured.
    /// </summary>
    [EnumMember(Value =  "ONLY_ONE_DATA_NETWORK_IS_CONFIGURED")] OnlyOneDataNetworkIsConfigured,

    /// <summary>
    /// Only one replication network is configured.
    /// </summary>
    [EnumMember(Value =  "ONLY_ONE_REPLICATION_NETWORK_IS_CONFIGURED")] OnlyOneReplicationNetworkIsConfigured,

    /// <summary>
    /// Unstable network discovered.
    /// </summary>
    [EnumMember(Value =  "UNSTABLE_NETWORK_CONNECTION")] UnstableNetworkConnection,

    /// <summary>
    /// Unable to ping data network.
    /// </summary>
    [EnumMember(Value =  "UNABLE_PING_DATA_NETWORK")] UnablePingDataNetwork,

    /// <summary>
    /// Replication network has high latency.
    /// </summary>
    [EnumMember(Value =  "HIGH_REPLICATION_NETWORK_LATENCY")] HighReplicationNetworkLatency,

    /// <summary>
    /// Network MTU size inconsistency detected.
    /// </summary>
    [EnumMember(Value =  "MTU_SIZE_INCONSISTENCY_DETECTED")] MtuSizeInconsistencyDetected,

    /// <summary>
    /// Network misconfigured.
    /// </summary>
    [EnumMember(Value =  "NETWORK_MISCONFIGURED")] NetworkMisconfigured,

    /// <summary>
    /// Interfaces have different bandwidths.
    /// </summary>
    [EnumMember(Value =  "DIFFERENT_BANDWIDTHS")] DifferentBandwidths,

    /// <summary>
    /// Interfaces have different subnets.
    /// </summary>
    [EnumMember(Value =  "DIFFERENT_SUBNETS")] DifferentSubnets
}
