using LanroLia.Storage.Management.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Represents factory to create instances of <see cref="PoolAvailableConfigurationAvailability"/>
    /// </summary>
    internal interface IPoolProfileAvailabilityFactory
    {
        /// <summary>
        /// Creates instance of <see cref="PoolAvailableConfigurationAvailability"/>
        /// </summary>
        /// <param name="profileType">Profile type</param>
        /// <param name="targetDevicesInfo">Information about devices of the profile</param>
        /// <param name="profileRules">Profile's configurations rules</param>
        /// <param name="availablePoolLayouts">Pre-calculated layout configurations</param>
        /// <param name="nodeId">Node identifier, to which profile is associated with</param>
        /// <returns>An instance of <see cref="PoolAvailableConfigurationAvailability"/></returns>
        PoolAvailableConfigurationAvailability Create(
            PoolProfileType profileType,
            TargetDevicesInfo targetDevicesInfo,
            ProfilesConfigurationRules profileRules,
            IEnumerable<AvailablePoolLayout> availablePoolLayouts,
            string nodeId);
    }
}
