using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;

/// <summary>Pool profile type</summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum PoolProfileType
{
    /// <summary>Capacity</summary>
    [EnumMember(Value = "capacity")]
    Capacity,

    /// <summary>Balanced</summary>
    [EnumMember(Value = "balanced")]
    Balanced,

    /// <summary>Performance</summary>
    [EnumMember(Value = "performance")]
    Performance,

    /// <summary>Manual</summary>
    [EnumMember(Value = "manual")]
    Manual,

    /// <summary>CylenoHardenedRepository</summary>
    [EnumMember(Value = "cylenoHardenedRepository")]
    CylenoHardenedRepository,

    /// <summary>Hardware RAID</summary>
    [EnumMember(Value = "hardwareRAID")]
    HardwareRAID
}
