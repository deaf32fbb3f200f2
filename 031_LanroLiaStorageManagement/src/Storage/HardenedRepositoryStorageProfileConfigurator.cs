/*
 * Prepares a storage pool for use as a hardened repository. It suggests creation settings and
 * configures the pool's owner, permissions and open ports through a host component adapter.
 * ConfigureHardenedRepositoryStorageProfile builds a CommandsHandler with three steps, runs it,
 * then logs and returns its single result. Port numbers come from an SSH settings object built
 * once from the configuration root when the instance is created.
 */
using Microsoft.Extensions.Configuration;
using NLog;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Extensions;
using LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration;
using LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration.HostComponent;

namespace LanroLia.Storage.Management.Storage
{
    internal class HardenedRepositoryStorageProfileConfigurator : IHardenedRepositoryStorageProfileConfigurator 
    {
        #region Member variables and constructor
        private IHardenedRepositoryHostComponentAdapter _hardenedRepositoryHostComponentAdapter;
        private HardenedRepositorySSHConfig _hardenedRepositorySSHConfig;
        private ILogger _logger = LogManager.GetCurrentClassLogger();
        
        public HardenedRepositoryStorageProfileConfigurator(IHardenedRepositoryHostComponentAdapter hardenedRepositoryHostComponentAdapter, IConfigurationRoot configurationRoot)
        {
            _hardenedRepositoryHostComponentAdapter = hardenedRepositoryHostComponentAdapter;
            // The SSH settings are read once here, so ConfigurePorts later uses the ports from the
            // configuration given to the constructor.
            _hardenedRepositorySSHConfig = new HardenedRepositorySSHConfig(configurationRoot);
        }
        #endregion

        #region Public members
        /// <summary>
        /// Each call returns a new object, so a caller can change it without affecting later calls.
        /// The values are fixed in code and are not read from configuration.
        /// </summary>
        public StorageCreationParameters GetRecomendedCreationConfig()
        {
            return new StorageCreationParameters()
            {
                BlockSize = 4096,
                EnablesReflinking = true
            };
        }

        public DtoOperationResult ConfigureHardenedRepositoryStorageProfile(StoragePoolInfo storagePoolInfo)
        {
            _logger.Info($"Configuration of the Linux Hardened Repository Storage Profile.");

            // The handler is built again on every call because its steps capture this call's pool.
            var commandsHandler = CreateCommandHandler(storagePoolInfo);
            var result = commandsHandler.Run();

            _logger.Info($"Configuration of the Linux Hardened Repository Storage Profile is complete. [Successfully: {result.Successfully}, Code: {result.StatusCode}, Message: '{result.Message}', Detailed message: '{result.DetailedMessage}']");

            return result;
        }
        #endregion

        #region Private members
        private CommandsHandler CreateCommandHandler(StoragePoolInfo storagePoolInfo)
        {
            var handler = new CommandsHandler();
            // Steps are added in the order owner, permissions, ports. Each lambda reads OwnerName
            // and MountPoint when it runs, not when it is added.
            handler.Add(() => AssignStoragePoolOwner(storagePoolInfo.OwnerName, storagePoolInfo.MountPoint));
            handler.Add(() => AssignStoragePoolPermissions(storagePoolInfo.MountPoint));
            handler.Add(ConfigurePorts);
            return handler;
        }

        private DtoOperationResult AssignStoragePoolOwner(string username, string mountPoint)
        {
            _logger.Info($"Assign user '{username}' as owner of the storage pool '{mountPoint}'.");
            return _hardenedRepositoryHostComponentAdapter.AssignStoragePoolOwner(username, mountPoint);
        }

        private DtoOperationResult AssignStoragePoolPermissions(string mountPoint)
        {
            _logger.Info($"Assign 700 permissions for pool '{mountPoint}'");
            return _hardenedRepositoryHostComponentAdapter.AssignUserPermissions(mountPoint);
        }

        private DtoOperationResult ConfigurePorts()
        {
            _logger.Info($"Open ports for Cyleno B&R");
            var allowManagementPortResult = _hardenedRepositoryHostComponentAdapter.AllowPort(_hardenedRepositorySSHConfig.ManagementPort);
            var dataTransferPortRange = _hardenedRepositorySSHConfig.DataTransferPortRange;
            // Both port calls always run, even if the management port call fails. Their two
            // results are merged into one result for the handler.
            var allowDataTransferPortRangeResult = _hardenedRepositoryHostComponentAdapter.AllowRangePorts(dataTransferPortRange.From, dataTransferPortRange.To);

            return allowManagementPortResult.CombineResults(allowDataTransferPortRangeResult);
        }
        #endregion
    }
}
