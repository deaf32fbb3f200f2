/*
 * Declares one asynchronous step that synchronizes a single SPDK HA virtual volume, and callers
 * await the returned task to know it has finished.
 */
using System.Threading.Tasks;
using LanroLia.Storage.Management.DataCache;
using LanroLia.Storage.Management.Storage.Services.VirtualVolumes;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Storage.Management.Storage.Services.Pools;
using LanroLia.Storage.Management.Storage.Services.Volumes;

namespace LanroLia.Storage.Management.SPDK.Synchronization
{
	internal interface ISyncResolver
	{
		public Task SynchronizeAsync(SpdkHaVirtualVolume virtualVolume);
	}
}
