/*
 * License service that exposes the current license, activates uploads, validates, and raises
 * LicenseApplied.
 */
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.MiveRel;
using System;

namespace LanroLia.Storage.Management.LicenseManager
{
    public interface ILicenseService
    {
        /// <summary>
        /// A parameterless Action event, so subscribers must read License themselves.
        /// </summary>
        event Action LicenseApplied;
        MiverelLicense License { get; }
        LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload);
        void ValidateLicense();
    }
}
