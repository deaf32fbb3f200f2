/*
 * Chooses between two providers of NVMf storage data (physical disks, pools, volumes and virtual
 * volumes), depending on whether a system service is running. UpdateStrategy asks the service
 * manager for that service's status and caches the answer in a flag. Each getter then forwards to
 * the live provider while the flag is true, and to the configuration-based provider otherwise. The
 * flag starts false, so every call goes to the configuration-based provider until UpdateStrategy
 * is first called. The flag only changes when UpdateStrategy runs again.
 */
using LanroLia.Common.Log;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.ServiceManager;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK
{
    /// <inheritdoc cref="ISpdkNvmfDataProviderStrategy" />
    internal class MiverelNvmfDataProviderStrategy : ISpdkNvmfDataProviderStrategy, ISpdkNvmfDataProvider
    {
        #region Constant and Static Fields

        private static readonly NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();

        #endregion

        #region Instance Fields

        private readonly IStorageServiceManager _serviceManager;

        private ISpdkNvmfDataProvider _nvmfDataProvider;
        private ISpdkNvmfDataProvider _nvmfConfigBasedDataProvider;

        /// <summary>
        /// Cached result of the last service check. It is read by every getter and written only by
        /// UpdateStrategy.
        /// </summary>
        private bool _nvmfServiceIsActive;

        #endregion

        #region Constructors

        public MiverelNvmfDataProviderStrategy(ISpdkNvmfDataProvider spdkNvmfDataProvider,
            ISpdkNvmfDataProvider nvmfConfigBasedDataProvider,
            IStorageServiceManager serviceManager)
        {
            _nvmfDataProvider = spdkNvmfDataProvider;
            _nvmfConfigBasedDataProvider = nvmfConfigBasedDataProvider;
            _serviceManager = serviceManager;
        }

        #endregion

        #region Methods

        /// <inheritdoc cref="ISpdkNvmfDataProviderStrategy.UpdateStrategy" />
        public void UpdateStrategy()
        {
            // Updates the flag once here, so the getters need no service lookup of their own.
            _nvmfServiceIsActive = NvmfServiceIsActive();
        }

        /// <inheritdoc cref="ISpdkNvmfDataProvider.GetPhysicalDisks" />
        public Task<IEnumerable<StorageHostPhysicalDisk>> GetPhysicalDisks()
        {
            // Checks the flag each time the method is called, so any later UpdateStrategy call
            // redirects this call and the three getters below.
            return _nvmfServiceIsActive
                ? _nvmfDataProvider.GetPhysicalDisks()
                : _nvmfConfigBasedDataProvider.GetPhysicalDisks();
        }

        /// <inheritdoc cref="ISpdkNvmfDataProvider.GetPools" />
        public Task<IEnumerable<HostStoragePool>> GetPools()
        {
            return _nvmfServiceIsActive
                ? _nvmfDataProvider.GetPools()
                : _nvmfConfigBasedDataProvider.GetPools();
        }

        /// <inheritdoc cref="ISpdkNvmfDataProvider.GetVolumes" />
        public Task<IEnumerable<StorageVolume>> GetVolumes()
        {
            return _nvmfServiceIsActive
                ? _nvmfDataProvider.GetVolumes()
                : _nvmfConfigBasedDataProvider.GetVolumes();
        }

        public Task<IEnumerable<SpdkHaVirtualVolume>> GetVirtualVolumes()
        {
            return _nvmfServiceIsActive
                ? _nvmfDataProvider.GetVirtualVolumes()
                : _nvmfConfigBasedDataProvider.GetVirtualVolumes();
        }

        /// <returns>True if Miverel SPDK-NVMf service is active, false otherwise</returns>
        private bool NvmfServiceIsActive()
        {
            var nvmfService = _serviceManager.GetSystemServicesById("miverel-nvmf-target.service");
            // A service the manager does not return counts as inactive, which sends the getters to
            // the configuration-based provider.
            if (nvmfService == null)
            {
                _logger.Warn("NVMF data service is inactive.");
                return false;
            }

            _logger.Debug($"NVMF service status: {nvmfService.Status}");
            // Only Running counts as active; any other status leaves the configuration-based
            // provider in use.
            return nvmfService.Status == DtoSystemServiceStatus.Running;
        }

        #endregion
    }
}
