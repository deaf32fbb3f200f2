/*
 * Snapshot of license state: whether the manager is active, which licenses are installed, identity
 * fields, counts, expiry, storage capacity limit and usage, flags, plugin lists and limit markers,
 * followed by a separate power-action settings type.
 */
using System;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost
{
    public class DtoLicenseInfo : DtoBase
    {
        public bool IsLicenseManagerActive { get; set; }
        public bool LicenseInstalled { get; set; }
        public bool HaLicenseInstalled { get; set; }
        /// <summary>
        /// Members marked CanBeNull may hold null, so readers must check them before use.
        /// </summary>
        [CanBeNull] public string LicenseID { get; set; }
        public int ActiveLicenseCount { get; set; }
        public int ServersPerLicense { get; set; }
        [CanBeNull] public DateTime? ExpirationDate { get; set; }
        [CanBeNull] public string UserName { get; set; }
        [CanBeNull] public string Organization { get; set; }
        [CanBeNull] public string MachineID { get; set; }
        public int TrialDaysLeft { get; set; }
        /// <summary>
        /// Capacity limit and usage are byte counts stored as 64-bit longs.
        /// </summary>
        public long MaxStorageCapacityBytes { get; set; }
        public long UsedStorageCapacityBytes { get; set; }
        public DtoLicenseFlags Flags { get; set; }
        [CanBeNull] public string LicensedPlugins { get; set; }
        public DtoLicenseType LicenseType { get; set; }
        [CanBeNull] public string UnlimitedPlugins { get; set; }
        [CanBeNull] public string ProductName { get; set; }
        [CanBeNull] public string LicenseName { get; set; }
        /// <summary>
        /// Holds the license type as a number, alongside the LicenseType enum member.
        /// </summary>
        public int LicenseTypeNumber { get; set; }
        public bool StandaloneLimited { get; set; }
        public bool HALimited { get; set; }
    }

    /// <summary>
    /// Carries only the power action to apply.
    /// </summary>
    public class DtoPowerStateSettings : DtoBase
    {
        public DtoPowerAction PowerAction { get; set; }
    }
}
