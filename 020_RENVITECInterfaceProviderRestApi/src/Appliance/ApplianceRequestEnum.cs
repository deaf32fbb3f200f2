/*
 * Result codes of appliance requests; each member has an explicit number, while JSON carries the
 * member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoApplianceRequestEnum.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ApplianceRequestEnum
{
    /// <summary>
    /// Zero is the default value, so an unset Result reads as Ok.
    /// </summary>
    Ok = 0,
    Timeout = 1,
    WrongCredentials = 2,
    BadRequest = 3,
    AlreadyExists = 4,
    NotConfigured = 5,
    NotLicensed = 6,
    VersionMismatch = 7,
    DataNetworkNotConfigured = 8,
    StorageDisksNotExists = 9,
    NotEnoughtRights = 10,
    TimeNotSynchronized = 11,
    IpExists = 12,
    DuplicateName = 13
}
