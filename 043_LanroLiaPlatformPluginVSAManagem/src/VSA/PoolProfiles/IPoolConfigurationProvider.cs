using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Represents pool drives configuration provider
    /// </summary>
    internal interface IPoolConfigurationProvider
    {
        /// <summary>
        /// Gets profiles configurations for specified drives
        /// </summary>
        Task<AvailabilityProfilesInfo> GetProfilesInfoAsync(
            IEnumerable<DtoPhysicalDiskIdentity> disks,
            ICommandContext context);

        /// <summary>
        /// Gets the layouts that are still possible for an existing pool on the node.
        /// </summary>
        Task<PoolAvailableConfiguration> GetPoolAvailableConfigurationsAsync(
            string nodeId,
            string poolId,
            ICommandContext context);
    }
}
