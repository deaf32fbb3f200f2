using LanroLia.Storage.Management.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Represents configurator to calculate profile's availability
    /// </summary>
    internal interface IPoolProfilesConfigurator
    {
        /// <summary>
        /// Gets configuration rules for specified profile to calculate configurator's availablity
        /// </summary>
        /// <param name="profileType">Profiles type</param>
        /// <returns>An instance of <see cref="ProfilesConfigurationRules"/></returns>
        ProfilesConfigurationRules GetConfigurationRulesForProfile(PoolProfileType profileType);
    }
}
