/*
 * Answers network adapter and RDMA queries for the local node and for remote storage nodes. Local
 * operations go straight to the injected local manager. Node-specific operations look the node up
 * by id in the appliance provider's StorageAppliances lookup and query that node directly. A
 * service user is fetched asynchronously for each remote lookup.
 */
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using LanroLia.Storage.Management.Storage.Remote;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Common.Command;

namespace LanroLia.Storage.Management.NetworkManagement
{
    /// <summary>
    /// Менеджер сетевых компонентов.
    /// Преднозначен для удаленного управления сетевыми компонентами узла.
    /// </summary>
    internal class NetworkManager : INetworkManager
    {
        private ILocalNetworkManager _localNetworkManager;
        private IApplianceProvider _applianceProvider;
        private IPartnerServiceUserProvider _partnerServiceUserProvider;

        public NetworkManager(ILocalNetworkManager localNetworkManager, IApplianceProvider applianceProvider, IPartnerServiceUserProvider partnerServiceUserProvider)
        {
            _localNetworkManager = localNetworkManager;
            _applianceProvider = applianceProvider;
            _partnerServiceUserProvider = partnerServiceUserProvider;
        }

        #region ILocalNetworkManager

        public IEnumerable<DtoNetworkAdapter> GetAdapters()
        {
            return _localNetworkManager.GetAdapters();
        }

        public Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync()
        {
            return _localNetworkManager.GetRdmaSupportAsync();
        }

        public DtoNetworkAdapter ChangeAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings)
        {
            return _localNetworkManager.ChangeAdapterSettings(adapterId, settings);
        }

        #endregion

        #region INetworkManager

        /// <summary>
        /// Fetches the node's DTO with the first flag set and the other two cleared, passing a
        /// service-user context, and returns only its adapter list. An unknown node id raises a
        /// plain Exception naming the id.
        /// </summary>
        public async Task<IEnumerable<DtoNetworkAdapter>> GetAdaptersAsync(string nodeId)
        {
            if (_applianceProvider.StorageAppliances.TryGetValue(nodeId, out IStorageAppliance node))
            {
                var context = await GetDefaultServiceCommandContext();
                var storageNode = await node.GetDtoStorageNodeAsync(true, false, false, context);
                return storageNode.NetworkAdapters;
            }
            else
                throw new Exception($"Node '{nodeId}' not found");
        }

        /// <summary>
        /// Looks up the node the same way as GetAdaptersAsync and returns that node's own RDMA
        /// support report. A missing node id throws.
        /// </summary>
        public async Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync(string nodeId)
        {
            if (_applianceProvider.StorageAppliances.TryGetValue(nodeId, out IStorageAppliance node))
            {
                var context = await GetDefaultServiceCommandContext();
                return await node.GetRdmaSupportAsync();
            }
            else
                throw new Exception($"Node '{nodeId}' not found");
        }

        /// <summary>
        /// Builds a new ServiceCommandContext around the service user each time it is called.
        /// </summary>
        private async Task<ICommandContext> GetDefaultServiceCommandContext()
        {
            return new ServiceCommandContext(await _partnerServiceUserProvider.GetServiceUserAsync());
        }
        #endregion
    }
}
