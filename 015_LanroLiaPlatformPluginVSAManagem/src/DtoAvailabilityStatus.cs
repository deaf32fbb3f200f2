/*
 * Result codes for an availability check; Success is zero, and the others count up from one.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO;

public enum DtoAvailabilityStatus
{
    Success = 0,
    GeneralError,
    Pending,
    InvalidParameter,
    InvalidCredentials,
    ConnectionError
}
