/*
 * Lists network checks as bit values and predefined combinations, written to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;

/// <summary>
/// REST form of DtoConnectionValidationType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ConnectionValidationType
{
    ValidateAll = 0,
    ValidateAny = 0x01,
    IpDuplicate = 0x02,
    Ping = 0x04,
    Mtu = 0x08,
    Bandwidth = 0x10,
    /// <summary>
    /// Adds up to 0x02|0x04|0x08|0x10 = 0x1E; ValidateAll is 0, which is the same value as no bits
    /// set.
    /// </summary>
    AllAvailable = IpDuplicate|Ping|Mtu|Bandwidth,
    AnyAvailable = ValidateAny|AllAvailable,
    /// <summary>
    /// The subtraction clears one bit only because that bit is already set: 0x1E - 0x10 = 0x0E,
    /// then 0x1F - 0x02 = 0x1D and 0x0E - 0x02 = 0x0C.
    /// </summary>
    IgnoreBandwidth = AllAvailable - Bandwidth,
    AnyAvailableAndIgnoreDuplicates = AnyAvailable - IpDuplicate,
    IgnoreDuplicatesAndBandwidth = IgnoreBandwidth - IpDuplicate
}
