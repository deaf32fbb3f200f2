using Newtonsoft.Json;
using LanroLia.Utils.JsonConverters;
using System;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
    /// <summary>
    /// Information about a license.
    /// </summary>
    [DataContract]
    public class LicenseInfoModel
    {
        /// <summary>
        /// False if the appliance has 0 valid and accepted licenses installed (and the grace period has expired). True otherwise.
        /// </summary>
        [DataMember(Name = "licenseInstalled")]
        public bool LicenseInstalled { get; set; }

        /// <summary>
        /// True if an HA license is installed (either trial or purchased)
        /// </summary>
        [DataMember(Name = "haLicenseInstalled")]
        public bool HaLicenseInstalled { get; set; }

        /// <summary>
        /// Represents the license type of the license product.
        /// </summary>
        [DataMember(Name = "licenseType")]
        public GeneralLicenseType LicenseType { get; set; }
        /// <summary>
        /// Numeric form of the license type, sent alongside the enum value.
        /// </summary>
        [DataMember(Name = "licenseTypeNumber")]
        public int LicenseTypeNumber { get; set; }

        /// <summary>
        /// Product name (license feature). Not related to license type.
        /// </summary>
        [DataMember(Name = "productName")]
        public string LicenseName { get; set; }

        /// <summary>
        /// Number of licenses currently in use by the appliance
        /// </summary>
        [DataMember(Name = "activeLicenseCount")]
        public int ActiveLicenseCount { get; set; }

        /// <summary>
        /// Number of hosts allowed for this licence
        /// </summary>
        [DataMember(Name = "serversPerLicense")]
        public int ServersPerLicense { get; set; }

        /// <summary>
        /// Maximum total storage capacity (in bytes) allowed by the active License
        /// </summary>
        [DataMember(Name = "maxStorageCapacityBytes")]
        public long MaxStorageCapacityBytes { get; set; }

        /// <summary>
        /// Storage capacity (in bytes) of the storage protected by the appliance
        /// </summary>
        [DataMember(Name = "usedStorageCapacityBytes")]
        public long UsedStorageCapacityBytes { get; set; }

        /// <summary>
        /// Expiration date of the license.
        /// </summary>
        [JsonConverter(typeof(JsonDateTimeConverter))]
        [DataMember(Name = "expirationDate")]
        public DateTime? ExpirationDate { get; set; }
    }
}
