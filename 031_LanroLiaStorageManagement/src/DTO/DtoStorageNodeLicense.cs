using System;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// DTO for license info
    /// </summary>
    public class DtoStorageNodeLicense
    {
        #region Props

        /// <summary>
        /// Is license manager active
        /// </summary>
        public bool IsLicenseManagerActive { get; set; }

        /// <summary>
        /// License not installed
        /// </summary>
        public bool LicenseNotInstalled { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        public int LicenseID { get; set; }

        /// <summary>
        /// Owner user name
        /// </summary>
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// Owner company name
        /// </summary>
        public string Organization { get; set; } = string.Empty;

        /// <summary>
        /// Server machine ID
        /// </summary>
        public string MachineID { get; set; } = string.Empty;

        /// <summary>
        /// Product name
        /// </summary>
        public string ProductName { get; set; } = string.Empty;

        /// <summary>
        /// Local license name
        /// </summary>
        public string LicenseName { get; set; } = string.Empty;

        /// <summary>
        /// License activations
        /// </summary>
        public int ActiveLicenseCount { get; set; }

        /// <summary>
        /// Expiration date
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Trial days left
        /// </summary>
        public int TrialDaysLeft { get; set; }

        /// <summary>
        /// Licensed capacity
        /// </summary>
        public long MaxStorageCapacityBytes { get; set; }

        /// <summary>
        /// Total consumed capacity
        /// </summary>
        public long UsedStorageCapacityBytes { get; set; }

        /// <summary>
        /// Featured operations
        /// </summary>
        public DtoLicenseFlags Flags { get; set; } = new DtoLicenseFlags();

        /// <summary>
        /// Maximum number of servers per license
        /// </summary>
        public int ServersPerLicense { get; set; }

        /// <summary>
        /// List of licensed plugins
        /// </summary>
        public string LicensedPlugins { get; set; }

        /// <summary>
        /// License type
        /// </summary>
        public DtoGeneralLicenseType LicenseType { get; set; }

        /// <summary>
        /// List of unlimited plugins
        /// </summary>
        public string UnlimitedPlugins { get; set; }

        /// <summary>
        /// License type number
        /// </summary>
        public int LicenseTypeNumber { get; set; }

        /// <summary>
        /// Flag showing presence of HA license
        /// </summary>
        public bool HaLicenseInstalled { get; set; }

        /// <summary>
        /// Standalone license usage limit reached
        /// </summary>
        public bool StandaloneLimited { get; set; }

        /// <summary>
        /// HA license usage limit reached
        /// </summary>
        public bool HALimited { get; set; }

        #endregion
    }

    /// <summary>
    /// DTO for license flags
    /// </summary>
    public class DtoLicenseFlags
    {
        #region Props

        /// <summary>
        /// Flags default to false, so a licence whose flags were never filled in allows none of
        /// these features. The holder owns this instance, which is created with the licence object
        /// rather than left null.
        /// </summary>
        public bool FileServicesAllowed { get; set; }

        /// <summary>
        /// Each flag is independent of the others, and setting one implies nothing about the rest.
        /// </summary>
        public bool VcenterPluginAllowed { get; set; }

        public bool BackupRepoAllowed { get; set; }

        public bool SwVsanfAllowed { get; set; }

        public bool SpdkNvmfAllowed { get; set; }

        public bool VtlAllowed { get; set; }

        /// <summary>
        /// This flag is separate from HaLicenseInstalled, HALimited and StandaloneLimited on the
        /// licence, and nothing in this type keeps them consistent.
        /// </summary>
        public bool HaAllowed { get; set; }

        #endregion
    }
}
