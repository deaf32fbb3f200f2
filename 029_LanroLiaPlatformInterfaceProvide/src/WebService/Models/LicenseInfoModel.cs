using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanroLia.Common.Data.Model;
using LanroLia.Utils.JsonConverters;

namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models
{
    /// <summary>
    /// Licence details returned by GET; JSON names follow the DataMember names, which mix camelCase
    /// and snake_case that clients depend on.
    /// </summary>
    [DataContract]
    public class LicenseInfoModel
    {
        /// <summary>
        /// Gets or sets license installed
        /// </summary>
        /// <value></value>
        [DataMember(Name = "licenseInstalled")]
        public bool LicenseInstalled {get;set;}
		/// <summary>
        /// Gets or sets license type
        /// </summary>
        /// <value></value>
        [DataMember(Name = "licenseType")]
        public GeneralLicenseType LicenseType {get;set;}	
        /// <summary>
        /// Gets or sets maxStorage Capacity Bytes
        /// </summary>
        /// <value></value>
		[DataMember(Name = "licensed_capacity")]
        public long MaxStorageCapacityBytes {get;set;}
        /// <summary>
        /// Gets or sets license expirationDate
        /// </summary>
        /// <value></value>
		[JsonConverter(typeof(JsonDateTimeConverter))]
        [DataMember(Name = "expirationDate")]
		public DateTime? ExpirationDate {get;set;}	
		/// <summary>
        /// Gets or sets usedCapacity in bytes
        /// </summary>
        [DataMember(Name = "used_capacity")]
		public long UsedCapacity {get;set;}
		/// <summary>
        /// Gets or sets usedMiverelVsanCapacity in bytes
        /// </summary>
        [DataMember(Name = "used_miverel_vsan_capacity")]
		public long UsedMiverelVsanCapacity {get;set;}	
		/// <summary>
        /// Feature string for compatibility
        /// </summary>
		[DataMember(Name = "features")]
		public List<string> Features {get;set;}
		
		 /// <summary>
        /// Indicates is license allow spdkNvmfAllowed
        /// </summary>
        [DataMember(Name = "spdkNvmfAllowed")]
		public bool SpdkNvmfAllowed {get;set;}
		
		
		//
		// Obsolete fields ==> required for compatibility
		//
		
		/// <summary>
        /// Indicates if this license is free license (forced, not just not commercial)
        /// </summary>
        [DataMember(Name = "licenseFree")]
		public bool LicenseFree {get;set;}
		/// <summary>
        /// Indicates if this license is type of trial license
        /// </summary>
        [DataMember(Name = "licenseTrial")]
		public bool LicenseTrial {get;set;}
		/// <summary>
        /// Actual license type as number, according to enum GeneralLicenseType.
        /// </summary>
        [DataMember(Name = "licenseTypeNumber")]
		public int LicenseTypeNumber {get;set;}
		
		/// <summary>
        /// Actual license type for clients with new code.
        /// </summary>
        [DataMember(Name = "generalLicenseType")]
		public GeneralLicenseType GeneralLicenseType {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "licensedPlugins")]
		public string LicensedPlugins {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "licenseID")]
		public string LicenseID {get;set;}
		
		/// <summary>
        /// Obsolete, do not use.
        /// </summary>
		[DataMember(Name = "activeLicenseCount")]
		public int ActiveLicenseCount {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "userName")]
		public string UserName {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "organization")]
		public string Organization {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "machineID")]
		public string MachineID {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "trialDaysLeft")]
		public int TrialDaysLeft {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "serversPerLicense")]
		public int ServersPerLicense {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "unlimitedPlugins")]
		public string UnlimitedPlugins {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "productName")]
		public string ProductName {get;set;}
		
		/// <summary>
        /// Obsolete. Ignore this field
        /// </summary>
		[DataMember(Name = "flags")]
		public LicenseFlags Flags {get;set;}	

		/// <summary>
        /// Obsolete. Not used
        /// </summary>
		[DataMember(Name = "standaloneLimited")]
		public bool StandaloneLimited { get; set; }

		/// <summary>
        /// Obsolete. Not used
        /// </summary>
		[DataMember(Name = "haLimited")]
		public bool HALimited { get; set; }

    }	
}
