/*
 * Declares asynchronous read access to SPDK NVMe-oF state, namely physical disks, pools, volumes
 * and HA virtual volumes, plus a strategy variant that adds UpdateStrategy.
 */
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK
{
    interface ISpdkNvmfDataProvider
    {   
        Task<IEnumerable<StorageHostPhysicalDisk>> GetPhysicalDisks();

        Task<IEnumerable<HostStoragePool>> GetPools();

        Task<IEnumerable<StorageVolume>> GetVolumes();

        Task<IEnumerable<SpdkHaVirtualVolume>> GetVirtualVolumes();        
    }

    /// <summary>
    /// Inherits every read method, so a caller holding the strategy can read data and also call
    /// UpdateStrategy on the same object.
    /// </summary>
    interface ISpdkNvmfDataProviderStrategy : ISpdkNvmfDataProvider
    {
        void UpdateStrategy();
    }
}
