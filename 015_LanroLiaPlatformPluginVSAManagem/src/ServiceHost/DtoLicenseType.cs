/*
 * License kinds with fixed values; Unlicensed is zero and the default.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;

public enum DtoLicenseType
{
    Unlicensed = 0,
    Free = 1,
    Trial = 2,
    Paid = 3
}
