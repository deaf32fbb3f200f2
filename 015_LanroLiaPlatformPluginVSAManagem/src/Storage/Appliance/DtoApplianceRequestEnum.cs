/*
 * Outcome codes of appliance requests, with fixed numbers from Ok at zero to 13. The explicit
 * values keep stored or sent codes stable.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;

public enum DtoApplianceRequestEnum
{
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
    DuplicateName = 13,
}
