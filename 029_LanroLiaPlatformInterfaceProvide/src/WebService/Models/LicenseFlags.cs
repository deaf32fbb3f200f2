using System.Runtime.Serialization;


namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models
{
	/// <summary>
	/// Feature permissions within the licence, serialised under "flags".
	/// </summary>
	[DataContract]
	public class LicenseFlags
	{
		/// <summary>
        /// Indicates is file storages allowed
        /// </summary>
		[DataMember(Name = "fileServicesAllowed")]
		public bool FileServicesAllowed { get; set; }
		
		/// <summary>
        /// Indicates is vCenter access allowed
        /// </summary>
		[DataMember(Name = "vcenterPluginAllowed")]
		public bool VcenterPluginAllowed { get; set; }
		
		/// <summary>
        /// Indicates is backup repositories allowed
        /// </summary>
		[DataMember(Name = "backupRepoAllowed")]
		public bool BackupRepoAllowed { get; set; }
		
		/// <summary>
        /// Indicates is MiveRel Virtual SAN management is allowed
        /// </summary>
		[DataMember(Name = "swVsanAllowed")]
		public bool SwVsanAllowed { get; set; }
		
		/// <summary>
        /// Indicates is SPDK management is allowed
        /// </summary>
		[DataMember(Name = "spdkNvmfAllowed")]
		public bool SpdkNvmfAllowed { get; set; }
	}
}
