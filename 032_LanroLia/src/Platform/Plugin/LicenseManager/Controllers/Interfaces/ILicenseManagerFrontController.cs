/*
 * Declares the license operations the plugin's command handlers call: reading the local node's
 * license and capacity figures, activating a license from an upload, and removing it.
 */
#nullable disable

using LanroLia.Platform.Plugin.LicenseManager.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage;

namespace LanroLia.Platform.Plugin.LicenseManager.Controllers.Interfaces
{
    public interface ILicenseManagerFrontController
    {
        DtoStorageNodeLicense GetLicenseInfo();
        long GetStorageUsedCapacity();
        long GetUsedMiverelVsanCapacity();
        LicenseActivateResult ActivateLicense(DtoLicenseApply licenseUpload);
        LicenseRemoveResult DeleteLicense();
    }
}
