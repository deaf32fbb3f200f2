/*
 * Defines three license operations that take and return web-service models: reading license info,
 * activating a supplied license, and deleting the current license.
 */
using LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.Adapters;

public interface ILicenseManagerAdapter
{
    public LicenseInfoModel GetLicenseInfo();

    public ActivateLicenseOperationResultModel ActivateLicense(LicenseApplyModel license);

    public RemoveLicenseOperationResultModel DeleteLicense();
}
