/*
 * Lists network validation outcomes, written to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoNetworkValidationState.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum NetworkValidationState
{
    Valid = 0,
    /// <summary>
    /// Takes no explicit number, so members count up from Valid: this one is 1 and
    /// LicenseStorageCapacityExceeded is 11.
    /// </summary>
    AdaptersHaveSameIp,
    IpAlreadyInUse,
    UnablePingReplicationNetwork,
    UnstableNetworkConnection,
    UnablePingDataNetwork,
    HighReplicationNetworkLatency,
    MtuSizeInconsistencyDetected,
    NetworkMisconfigured,
    DifferentBandwidths,
    IncompatibleHardware,
    LicenseStorageCapacityExceeded
}
