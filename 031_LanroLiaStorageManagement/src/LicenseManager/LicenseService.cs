/*
 * Turns the licence service's answers into this node's licence view and the checks built on it.
 * GetNodeLicense is the core, and License and ValidateLicense both read through it, so every read
 * asks the provider anew, which may answer from its cache. Activation and removal go straight to
 * the provider, and a successful activation raises LicenseApplied.
 */
using LanroLia.Storage.Management.Converters;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.OperationsMessages;
using LanroLia.Storage.Management.Storage;
using NLog;

namespace LanroLia.Storage.Management.LicenseManager
{
    /// <summary>
    /// The licence of this node, as the licence service behind the provider keeps it.
    /// </summary>
    internal class LicenseService : ILicenseService
    {
        private static ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly ILicenseManagerProvider _licenseManagerProvider;

        /// <summary>
        /// Raised only after the provider reports a successful activation; handlers run on the
        /// calling thread before the result is returned.
        /// </summary>
        public event Action LicenseApplied;

        public LicenseService(ILicenseManagerProvider licenseManagerProvider)
        {
            _licenseManagerProvider = licenseManagerProvider;
        }

        /// <summary>
        /// Each read queries the provider through GetNodeLicense and passes on only the
        /// SpdkNvmfAllowed flag.
        /// </summary>
        public MiverelLicense License => new MiverelLicense { SpdkNvmfAllowed = GetNodeLicense().Flags.SpdkNvmfAllowed };

        public LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload)
        {
            ActivateLicenseOperationResult result = _licenseManagerProvider.ApplyLicense(licenseUpload.GetContent());
            _logger.Info($"License activation result: {result.Success} {result.DetailedResult} {result.Message}");
            if (result.Success)
            {
                LicenseApplied?.Invoke();
            }

            return new LicenseActivateResult { Success = result.Success, Message = result.Message, DetailedResult = result.DetailedResult };
        }

        public LicenseRemoveResult RemoveLicense()
        {
            // A false from the provider is reported with the not-installed message, whatever the
            // cause was.
            bool removed = _licenseManagerProvider.RemoveLicense();
            return new LicenseRemoveResult
            {
                Success = removed,
                Message = removed ? SuccessMessages.MSG_SUCCESS_OPERATION : ErrorMessages.ERR_MSG_LICENSE_IS_NOT_INSTALLED
            };
        }

        /// <summary>
        /// Throws when no licence is installed or the installed one has expired.
        /// </summary>
        public void ValidateLicense()
        {
            DtoStorageNodeLicense license = GetNodeLicense();
            if (license.LicenseNotInstalled)
            {
                throw new InvalidOperationException(ErrorMessages.ERR_MSG_LICENSE_IS_NOT_INSTALLED);
            }

            // An installed licence is rejected once its expiry lies before the current UTC time.
            if (license.ExpirationDate < DateTime.UtcNow)
            {
                throw new InvalidOperationException(ErrorMessages.ERR_MSG_LICENSE_IS_EXPIRED);
            }
        }

        /// <summary>
        /// The licence as a node reports it. Flags are completed by licence type; the licence
        /// manager counts as active only when it answered now rather than from the cache.
        /// </summary>
        public DtoStorageNodeLicense GetNodeLicense()
        {
            // cache is true when the provider fell back to its stored copy. licenseInfo is null
            // when the service failed and nothing was cached.
            LicenseServiceInfo licenseInfo = _licenseManagerProvider.GetLicenseInfo(out bool cache);
            // An answer with LicenseInstalled false counts as no licence, even if it carries a
            // License object.
            MiverelStorageNodeLicense license = licenseInfo?.LicenseInstalled == true ? licenseInfo.License : null;
            // Flags are completed before the copy below, so nodeLicense.Flags gets the completed
            // set.
            BackwardCompatibleConverter.SetLicenseFlags(license);

            // A cached answer still fills in the licence but marks the manager inactive: live
            // answer true, cached answer false, no answer false.
            var nodeLicense = new DtoStorageNodeLicense
            {
                IsLicenseManagerActive = licenseInfo != null && !cache,
                LicenseNotInstalled = license == null,
                LicenseType = GetLicenseType(license)
            };
            // Without a licence only the three fields above are set, and the rest keep their
            // defaults.
            if (license != null)
            {
                nodeLicense.LicenseID = license.LicenseID;
                nodeLicense.UserName = license.UserName;
                nodeLicense.Organization = license.Organization;
                nodeLicense.MachineID = license.MachineID;
                nodeLicense.ProductName = license.ProductName;
                nodeLicense.LicenseName = license.LicenseName;
                nodeLicense.ActiveLicenseCount = license.ActiveLicenseCount;
                nodeLicense.ExpirationDate = license.ExpirationDate;
                nodeLicense.TrialDaysLeft = license.TrialDaysLeft;
                nodeLicense.MaxStorageCapacityBytes = license.MaxStorageCapacityBytes;
                nodeLicense.Flags = license.Flags;
                nodeLicense.ServersPerLicense = license.ServersPerLicense;
                nodeLicense.LicensedPlugins = license.LicensedPlugins;
                nodeLicense.UnlimitedPlugins = license.UnlimitedPlugins;
                nodeLicense.LicenseTypeNumber = license.LicenseTypeNumber;
                nodeLicense.HaLicenseInstalled = license.HaLicenseInstalled;
                nodeLicense.StandaloneLimited = license.StandaloneLimited;
                nodeLicense.HALimited = license.HALimited;
            }

            return nodeLicense;
        }

        /// <summary>
        /// Trial is checked before free, so a licence marked both counts as Trial; one that is
        /// neither counts as Paid.
        /// </summary>
        private static DtoGeneralLicenseType GetLicenseType(MiverelStorageNodeLicense license)
        {
            if (license == null)
            {
                return DtoGeneralLicenseType.Unlicensed;
            }

            if (license.LicenseTrial)
            {
                return DtoGeneralLicenseType.Trial;
            }

            return license.LicenseFree ? DtoGeneralLicenseType.Free : DtoGeneralLicenseType.Paid;
        }
    }
}
