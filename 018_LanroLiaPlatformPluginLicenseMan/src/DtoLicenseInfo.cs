/*
 * Describes the license state as plain settable properties with no validation or logic, so keeping
 * the fields consistent with each other is up to whatever code fills them.
 */
using LanroLia.DTO;
using System;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.LicenseManager.DTO
{
    public class DtoLicenseInfo : DtoBase
    {
        public bool LicenseInstalled { get; set; }
        public int LicenseID { get; set; }
        public int ActiveLicenseCount { get; set; }
        /// <summary>
        /// Nullable, so having no expiration date can be told apart from having a set date.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        public string UserName { get; set; }
        public string Organization { get; set; }

        public string MachineID { get; set; }

        public int TrialDaysLeft { get; set; }
        public long MaxStorageCapacityBytes { get; set; }

        public int ServersPerLicense { get; set; }

        public string LicensedPlugins { get; set; }

        public DtoLicenseType LicenseType { get; set; }

        public string UnlimitedPlugins { get; set; }

        /// <summary>
        /// Get-only but created with the instance, so it is never null and callers add items
        /// instead of replacing the list.
        /// </summary>
        public List<string> Features { get; } = new List<string>();

        public string ProductName { get; set; }
        public long UsedCapacity { get; set; }
        public long UsedMiverelVsanCapacity { get; set; }
        /// <summary>
        /// A separate property from DtoLicenseFlags.SpdkNvmfAllowed, and nothing here keeps the two
        /// equal.
        /// </summary>
        public bool SpdkNvmfAllowed { get; set; }

        public bool LicenseFree { get; set; }

        public bool LicenseTrial { get; set; }

        public int LicenseTypeNumber { get; set; }
        public DtoLicenseType GeneralLicenseType { get; set; }

        /// <summary>
        /// Defaults to null until it is assigned, unlike the bool properties, which default to
        /// false.
        /// </summary>
        public DtoLicenseFlags Flags { get; set; }


        public bool StandaloneLimited { get; set; }
        public bool HALimited { get; set; }
    }

    public class DtoLicenseFlags
    {
        public bool FileServicesAllowed { get; set; }
        public bool VcenterPluginAllowed { get; set; }
        public bool BackupRepoAllowed { get; set; }
        public bool SwVsanAllowed { get; set; }
        public bool SpdkNvmfAllowed { get; set; }
        public bool VtlAllowed { get; set; }
        public bool HaAllowed { get; set; }
    }
}
