/*
 * Availability of a virtual disk, written to JSON by name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoVirtualVolumeAvailabilityState.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum VirtualVolumeAvailabilityState
{
    Available = 1,
    Unavailable = 2,
    /// <summary>
    /// Zero, so an unset value reads as Unknown.
    /// </summary>
    Unknown = 0
}
