using System.Collections.Generic;
using LanroLia.Storage.Management.Storage.Host;

namespace LanroLia.Storage.Management.Interfaces
{
	/*
	 * TranslationEngine.Tests.Helpers.TestStorageFacade implements this interface.
	 * If you make breaking changes, please check this test helper.
	 * Please also run TranslationEngine unit tests. Thank you!
	 */
	internal interface IHostStorageData
	{
		/// <summary>
		/// Mutable lists returned directly; a test helper also implements this, so changing the
		/// contract affects it as well.
		/// </summary>
		public List<StorageHostPhysicalDisk> PhysicalDisks { get; }

		public List<HostStoragePool> Pools { get; }

		public List<DTO.StorageVolume> Volumes { get; }

		/// <summary>
		/// Logical-volume and physical-volume details are kept beside pools and volumes, not nested
		/// inside them.
		/// </summary>
		public List<DTO.LvDetails> Lvs { get; }
		
		public List<DTO.PvDetails> Pvs { get; }

		public List<DTO.StorageVirtualVolume> VirtualVolumes { get; }
	}
}
