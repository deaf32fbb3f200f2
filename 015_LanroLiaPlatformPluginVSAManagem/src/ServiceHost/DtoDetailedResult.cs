/*
 * Detailed license-check outcomes with fixed numbers. Only Success is zero, so any nonzero value
 * means something other than Success.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;

public enum DtoDetailedResult
{
    Success = 0,
    Unknown = 1,
    LicenseExpirated = 2,
    TrialAfterPaidProhibited = 3,
    LicenseTypeInvalid = 4,
    LicenseServiceUnreachable = 5,
    MiveRelVirtualSANUnreachable = 6,
    ExpiredAndPrevTrialDetected = 7,
    ValidateFileLicenseError = 8,
    FreeAfterTrialDetected = 9,
    WrongPlatformLicenseForKvmVm = 10,
}
