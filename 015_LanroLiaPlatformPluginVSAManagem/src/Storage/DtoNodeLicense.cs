/*
 * Describes a node's license: whether a license manager is active or no license is installed,
 * license identity and owner, machine id, expiration and trial days left, storage capacity and
 * usage in bytes, per-license server count, license type, flags and plugin lists.
 */
using System;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoNodeLicense : DtoBase
    {
        public bool IsLicenseManagerActive { get; set; }
        public bool LicenseNotInstalled { get; set; }
        public string LicenseID { get; set; }
        public int ActiveLicenseCount { get; set; }
        /// <summary>
        /// Nullable, so it can stay null when no expiration date is given.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }
        public string UserName { get; set; }
        public string Organization { get; set; }
        public string MachineID { get; set; }
        public int TrialDaysLeft { get; set; }
        public long MaxStorageCapacityBytes { get; set; }
        public long UsedStorageCapacityBytes { get; set; }
        public int ServersPerLicense { get; set; }
        public string LicensedPlugins { get; set; }
        public DtoGeneralLicenseType LicenseType { get; set; }
        public int LicenseTypeNumber { get; set; }
        /// <summary>
        /// Starts as a new instance, so Flags is not null unless a caller assigns null.
        /// </summary>
        public DtoLicenseFlags Flags { get; set; } = new DtoLicenseFlags();
        public string UnlimitedPlugins { get; set; }
        public string ProductName { get; set; }
        public bool HaLicenseInstalled { get; set; }
        public bool StandaloneLimited { get; set; }
        public bool HALimited { get; set; }
    }
}
