/*
 * Unlicensed comes first, so it is the default value of any unset field of this type.
 */
namespace LanroLia.Platform.Plugin.LicenseManager.DTO
{
    public enum DtoLicenseType
    {
        Unlicensed, Free, Trial, Paid
    }
}
