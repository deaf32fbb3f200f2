/*
 * Provider that reads, applies and removes a license on a storage node.
 */
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.MiveRel;
using LanroLia.Storage.Management.Storage.VirtualVolume;

namespace LanroLia.Storage.Management.LicenseManager
{
    public interface ILicenseManagerProvider
    {
        /// <summary>
        /// Besides the info it returns, the out flag cache reports a second bit of state to the
        /// caller.
        /// </summary>
        LicenseServiceInfo GetLicenseInfo(out bool cache);
        ActivateLicenseOperationResult ApplyLicense(string licenseContent);
        bool RemoveLicense();
    }
}
