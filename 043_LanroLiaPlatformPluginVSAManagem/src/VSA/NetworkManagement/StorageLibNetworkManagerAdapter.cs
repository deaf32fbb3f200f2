/*
 * Exposes IVSANetworkManager through the ILocalNetworkManager interface. Reads and the RDMA query
 * are forwarded directly. A settings change first obtains the partner service user and wraps it in
 * a ServiceCommandContext, so such changes report progress and write event metadata under that
 * service user.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.Helpers.CommandContext;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using LanroLia.Storage.Management.Storage.Remote;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement
{
    internal class StorageLibNetworkManagerAdapter : ILocalNetworkManager
    {
        private readonly IVSANetworkManager _vsaNetworkManager;
        private readonly IPartnerServiceUserProvider _partnerServiceUserProvider;

        public StorageLibNetworkManagerAdapter(
            IVSANetworkManager vsaNetworkManager,
            IPartnerServiceUserProvider partnerServiceUserProvider)
        {
            _vsaNetworkManager = vsaNetworkManager;
            _partnerServiceUserProvider = partnerServiceUserProvider;
        }

        public IEnumerable<DtoNetworkAdapter> GetAdapters()
        {
            // Only the adapter list is returned; the node name and derived status are dropped.
            return _vsaNetworkManager.GetNodeNetwork().Adapters;
        }

        public DtoNetworkAdapter ChangeAdapterSettings(string adapterId, DtoNetworkAdapterSettings settings)
        {
            // Blocks the calling thread until the service user is retrieved, because this
            // interface method is synchronous.
            var context = GetDefaultServiceCommandContext().GetAwaiter().GetResult();
            return _vsaNetworkManager.UpdateNetworkAdapterSettings(adapterId, settings, context);
        }

        public Task<IEnumerable<RdmaSupportInfo>> GetRdmaSupportAsync()
        {
            return _vsaNetworkManager.GetRdmaSupportAsync();
        }

        private async Task<ICommandContext> GetDefaultServiceCommandContext()
        {
            return new ServiceCommandContext(await _partnerServiceUserProvider.GetServiceUserAsync());
        }
    }
}
