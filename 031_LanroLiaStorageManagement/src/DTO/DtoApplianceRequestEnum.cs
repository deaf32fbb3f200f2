/*
 * Outcome codes for an appliance request, with Ok as zero and errors numbered one to thirteen;
 * explicit values keep each number fixed if members are reordered.
 */
namespace LanroLia.Storage.Management.DTO;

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
    DuplicateName = 13
}
