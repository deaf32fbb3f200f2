/*
 * License kinds numbered like DtoLicenseType, from Unlicensed at zero to Paid at three.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

public enum DtoGeneralLicenseType
{
    Unlicensed = 0,
    Free,
    Trial,
    Paid
}
