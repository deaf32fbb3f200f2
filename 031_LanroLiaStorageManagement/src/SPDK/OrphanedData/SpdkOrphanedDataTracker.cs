using Spdk.Client.Models;
using LanroLia.Storage.Management.EventsBus;
using LanroLia.Storage.Management.EventsBus.EventAdapters.StorageEvents;
using LanroLia.Storage.Management.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK.OrphanedData
{
	/// <summary>
	/// Only NVMe-oF bdevs are tracked as orphans for now; the type lets new kinds be added without
	/// changing the event shape.
	/// </summary>
	public enum OrphanedEntityType
	{
		NvmfBdev,
	}

	/// <summary>
	/// Keeps the orphan list between refreshes; RefreshOrphanedData compares against the previous
	/// call, so the order of calls matters.
	/// </summary>
	internal interface ISpdkOrphanedDataManager
		: ISpdkOrphanedDataNotifier
	{
		/// <summary>
		/// This method calculates the difference between the provided bdevs
		/// and the last retrieved ones, retaining those that are
		/// no longer included in the list. Sends notifications if any
		/// of the bdevs or entries in the Orphans list have changed.
		/// </summary>
		public void RefreshOrphanedData(IEnumerable<BDev> bdevs, IEnumerable<SpdkVirtualVolume> virtualVolumes);

		/// <summary>
		/// Removes an orphaned device by its unique ID and notifies the other modules.
		/// </summary>
		public Task RemoveOrphanedDeviceAsync(string orphanedEntityId);
	}

	internal interface ISpdkOrphanedDataNotifier
	{
		/// <summary>
		/// Raised only when the orphan set changes, not on every refresh.
		/// </summary>
		public event Action<OrphanedDeviceDetectedArgs> OnOrphanedDevicesChangedEvent;
	}
}
