/*
 * Exposes the host's pools, volumes, physical disks, LVM logical and physical volume details, and
 * parsed block and NVMe device data. It also offers a default pools path, UpdateStorageInfoAsync,
 * and a PoolsChanging switch that takes a boolean.
 */
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Host;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Interfaces;

internal interface IHostStorageMonitor
{
	List<HostStoragePool> Pools { get; }
	List<StorageVolume> Volumes { get; }	
	List<StorageHostPhysicalDisk> PhysicalDisks { get; }
    List<LvDetails> Lvs { get; }
    List<PvDetails> Pvs { get; }
    /// <summary>
    /// Parsed types like the ones IHostComponentAdapter returns, not raw text.
    /// </summary>
    public BlockDevices BlockDevices { get; }
    public NVMeDevices NVMeDevices { get; }
    string PoolsDefaultPath { get; }
	Task UpdateStorageInfoAsync();
	void PoolsChanging(bool state);
}
