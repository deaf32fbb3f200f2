using LanroLia.Storage.Management.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Creates <see cref="IPoolConfigurationProvider"/> instance
    /// </summary>
    internal interface IPoolConfigurationProviderFactory
    {
        /// <summary>
        /// Each call returns a provider.
        /// </summary>
        IPoolConfigurationProvider Create();
    }
}
