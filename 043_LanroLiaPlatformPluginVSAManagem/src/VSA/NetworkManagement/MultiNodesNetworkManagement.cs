/*
 * Forwards a node's network query straight to the injected IVSAManagement, returning its
 * storage-network task unchanged for that node id, with no filtering or caching.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSAManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
	internal class MultiNodesNetworkManagement : IMultiNodesNetworkManagement
	{
		private readonly IVSAManagement _vsaManagement;

		public MultiNodesNetworkManagement(IVSAManagement vsaManagement)
		{
			_vsaManagement = vsaManagement;
		}

		public Task<IEnumerable<DtoNodeNetwork>> GetNodeNetworks(string nodeId)
		{
			return _vsaManagement.GetStorageNetwork(nodeId);
		}
	}
}
