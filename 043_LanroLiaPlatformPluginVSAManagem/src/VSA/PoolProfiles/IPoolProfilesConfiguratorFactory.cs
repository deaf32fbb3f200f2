using LanroLia.Storage.Management.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Creates <see cref="IPoolProfilesConfigurator"/>
    /// </summary>
    internal interface IPoolProfilesConfiguratorFactory
    {
        /// <summary>
        /// Creates configurator for specified drives
        /// </summary>
        /// <param name="suggestedDisks">Disks to configure</param>
        IPoolProfilesConfigurator Create(IReadOnlyCollection<StoragePhysicalDisk> suggestedDisks);
    }
}
