/*
 * Validation outcomes for HA networks.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanroLia.Storage.Management.NetworkManagement.HA.DTO
{
    /// <summary>
    /// StringEnumConverter writes each member's EnumMember value to JSON, for example
    /// AdaptersHaveSameIp becomes "ADAPTERS_HAVE_SAME_IP". Renaming a member therefore leaves the
    /// JSON unchanged, but editing a Value string changes what clients receive.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DtoNetworkValidationState
    {
        /// <summary>
        /// Valid is the only member here that is not a failure or a warning.
        /// </summary>
        [EnumMember(Value = "VALID")]
        Valid,
        [EnumMember(Value = "ADAPTERS_HAVE_SAME_IP")]
        AdaptersHaveSameIp,
        [EnumMember(Value = "IP_ALREADY_IN_USE")]
        IpAlreadyInUse,
        [EnumMember(Value = "UNABLE_PING_REPLICATION_NETWORK")]
        UnablePingReplicationNetwork,
        [EnumMember(Value = "UNABLE_PING_ANY_REPLICATION_NETWORK")]
        UnablePingAnyReplicationNetwork,
        [EnumMember(Value = "ONLY_ONE_DATA_NETWORK_IS_CONFIGURED")]
        OnlyOneDataNetworkIsConfigured,
        [EnumMember(Value = "ONLY_ONE_REPLICATION_NETWORK_IS_CONFIGURED")]
        OnlyOneReplicationNetworkIsConfigured,
        [EnumMember(Value = "UNSTABLE_NETWORK_CONNECTION")]
        UnstableNetworkConnection,
        [EnumMember(Value = "UNABLE_PING_DATA_NETWORK")]
        UnablePingDataNetwork,
        [EnumMember(Value = "HIGH_REPLICATION_NETWORK_LATENCY")]
        HighReplicationNetworkLatency,
        [EnumMember(Value = "MTU_SIZE_INCONSISTENCY_DETECTED")]
        MtuSizeInconsistencyDetected,
        [EnumMember(Value = "NETWORK_MISCONFIGURED")]
        NetworkMisconfigured,
        [EnumMember(Value = "DIFFERENT_BANDWIDTHS")]
        DifferentBandwidths,
        [EnumMember(Value = "DIFFERENT_SUBNETS")]
        DifferentSubnets
    }
}
