using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    /// <summary>
    /// Represents pool configuration provider for specified node
    /// </summary>
    internal interface INodePoolConfigurationProvider : IPoolConfigurationProvider
    {
        /// <summary>
        /// Nodes identifier
        /// </summary>
        string NodeId { get; }
    }
}
