/*
 * Creates pool profile configurators from a collection of suggested disks, keeping the license
 * service supplied at construction.
 */
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.LicenseManager;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    internal class PoolProfilesConfiguratorFactory : IPoolProfilesConfiguratorFactory
    {
        ILicenseService _licenseService;

        public PoolProfilesConfiguratorFactory(ILicenseService licenseService)
        {
            _licenseService = licenseService;
        }

        /// <summary>
        /// Every call returns a new configurator built on the given disk collection.
        /// </summary>
        public IPoolProfilesConfigurator Create(IReadOnlyCollection<StoragePhysicalDisk> suggestedDisks)
        {
            return new PoolProfilesConfigurator(suggestedDisks);
        }
    }
}
