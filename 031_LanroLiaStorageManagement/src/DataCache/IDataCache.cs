using System.Collections.Generic;

using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.DataCache
{
	/// <summary>
	/// Defines a common interface for storing synchronized entities on the platform.
	/// </summary>
	/// <remarks>
	/// Instead of injecting multiple <see cref="IDataCache">Cache</see> services
	/// into a single <see cref="IPhysicalStorageProvider">Physical</see> 
	/// provider, this interface establishes a common 
	/// contract for all synchronized objects. This approach helps prevent issues like 
	/// "spaghetti code," improves maintainability, and ensures centralized access 
	/// to all relevant entities within one interface.
	/// </remarks>
	public interface IDataCache
	{
		/// <summary>
		/// Every collection is a read-only view; entries are replaced only by the owning sync loop
		/// and dropped again by Clear.
		/// </summary>
		public IEnumerable<StoragePhysicalDisk> Disks { get;  }

		public IEnumerable<ApplianceStoragePool> Pools { get; }

		public IEnumerable<StorageVolume> Volumes { get; }

		/// <summary>
		/// LUNs are exposed as virtual volumes; one LUN can appear as several cells when it has
		/// more than one path.
		/// </summary>
		public IEnumerable<StorageVirtualVolume> Luns { get;  }

		public IEnumerable<DtoStorageVTLDevice> Vtls { get;  }

		/// <summary> Clear all data after the volume update loop. </summary>
		public void Clear();

	}
}
