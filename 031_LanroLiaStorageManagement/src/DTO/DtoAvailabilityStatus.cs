/*
 * Result codes of an availability operation, with Success as value zero.
 */
namespace LanroLia.Storage.Management.DTO;

public enum DtoAvailabilityStatus
{
    Success,
    GeneralError,
    Pending,
    InvalidParameter,
    InvalidCredentials,
    ConnectionError
}
