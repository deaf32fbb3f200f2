/*
 * Lists the network validation outcomes. StringEnumConverter writes each one as its EnumMember
 * text, such as "IP_ALREADY_IN_USE", instead of its number.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Network.HA;

/// <summary>
/// Network validation message types
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum DtoNetworkValidationState
{
    /// <summary>
    /// Valid is 0, so a new DtoNetworkValidationResult whose Result is never set already reads
    /// Valid.
    /// </summary>
    [EnumMember(Value = "VALID")]
    Valid = 0,

    /// <summary>
    /// Members after Valid take implicit values in declaration order (this one is 1), so inserting
    /// a member in the middle shifts the numbers of all later members.
    /// </summary>
    [EnumMember(Value = "ADAPTERS_HAVE_SAME_IP")]
    AdaptersHaveSameIp,

    [EnumMember(Value = "IP_ALREADY_IN_USE")]
    IpAlreadyInUse,

    [EnumMember(Value = "UNABLE_PING_REPLICATION_NETWORK")]
    UnablePingReplicationNetwork,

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

    [EnumMember(Value = "INCOMPATIBLE_HARDWARE")]
    IncompatibleHardware,

    /// <summary>
    /// The JSON text "LICENSE_CAPACITY_EXCEEDED" differs from the member name, which contains
    /// "Storage".
    /// </summary>
    [EnumMember(Value = "LICENSE_CAPACITY_EXCEEDED")]
    LicenseStorageCapacityExceeded,
}
