/*
 * Asynchronously turns a sequence of storage volumes into another volume sequence, which is
 * returned through a task.
 */
using LanroLia.Storage.Management.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.DataHolders
{
	
	public interface IHighLevelStorageVolumeDataHandler
	{
		public Task<IEnumerable<StorageVolume>> HandleVolumesAsync(IEnumerable<StorageVolume> volumes);
	}
}
