using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSAManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement;

/// <summary>
/// Reads network data for nodes other than the local one.
/// </summary>
internal interface IMultiNodesNetworkManagement
{
    /// <summary>
    /// Get node network model by node id
    /// </summary>
    /// <returns>Node network model</returns>
    Task<IEnumerable<DtoNodeNetwork>> GetNodeNetworks(string nodeId);
}
