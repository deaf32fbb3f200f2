using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Host;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Common.DTO;

namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// Provides basic functionality for getting data for NVMf service. Assumes that the
    /// configuration is equivalent to the actual NVMf-SPDK data.
    /// </summary>
    internal abstract class MiverelSpdkNvmfBaseDataProvider
    {
        #region Instance Fields

        protected IHostStorage _lowLevelHostStorage;

        #endregion

        #region Constructors

        protected MiverelSpdkNvmfBaseDataProvider(IHostStorage lowLevelHostStorage)
        {
            _lowLevelHostStorage = lowLevelHostStorage;
        }

        #endregion

        #region Methods

        /// <inheritdoc cref="ISpdkNvmfDataProvider.GetPhysicalDisks" />
        public virtual Task<IEnumerable<StorageHostPhysicalDisk>> GetPhysicalDisks()
        {
            // All physical disks are returned unfiltered.
            return Task.FromResult((IEnumerable<StorageHostPhysicalDisk>)_lowLevelHostStorage.PhysicalDisks);
        }

        /// <inheritdoc cref="ISpdkNvmfDataProvider.GetPools" />
        public virtual Task<IEnumerable<HostStoragePool>> GetPools()
        {
            // Only MD pools are kept. ToList takes the snapshot now, so later changes to Pools do
            // not show in the result.
            return Task.FromResult(_lowLevelHostStorage.Pools.Where(
                p => p.Type == StorageType.MD).ToList().AsEnumerable());
        }

        /// <inheritdoc cref="ISpdkNvmfDataProvider.GetVolumes" />
        public virtual Task<IEnumerable<StorageVolume>> GetVolumes()
        {
            // Unlike GetPools, the Raw filter is deferred and runs each time the result is
            // enumerated.
            return Task.FromResult(GetLowLevelVolumes().Where(p => p.Type == VolumeType.Raw));
        }

        /// <summary>Returns the list of volumes in whole, without filtering them.</summary>
        public virtual IEnumerable<StorageVolume> GetLowLevelVolumes()
        {
            // GetVolumes filters whatever this returns, so an override changes both.
            return _lowLevelHostStorage.Volumes;
        }

        #endregion
    }
}
