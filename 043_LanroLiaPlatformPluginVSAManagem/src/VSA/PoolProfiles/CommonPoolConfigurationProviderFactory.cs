/*
 * Builds one pool configuration provider that spans the local node and every other storage
 * appliance the storage manager knows about. Create reads the local appliance id, puts the
 * injected local provider first, then adds one remote provider per other appliance. Every remote
 * provider gets the same partner clients cache and mapper. The combined provider receives the full
 * list plus the local node id.
 */
using System.Collections.Generic;
using System.Linq;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;
using LanroLia.Common.Data.Model.Mapper;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    internal class CommonPoolConfigurationProviderFactory : IPoolConfigurationProviderFactory
    {
        private readonly INodePoolConfigurationProvider _localPoolConfigurationProvider;
        
        private readonly IStorageManager _storageManager;
        
        private readonly IPartnerClientsCache _partnerClientsCache;
        
        private readonly ComponentsModelMapper _mapper;
        
        public CommonPoolConfigurationProviderFactory(INodePoolConfigurationProvider localPoolConfigurationProvider, IStorageManager storageManager, IPartnerClientsCache partnerClientsCache, ComponentsModelMapper mapper)
        {
            _localPoolConfigurationProvider = localPoolConfigurationProvider;
            _storageManager = storageManager;
            _partnerClientsCache = partnerClientsCache;
            _mapper = mapper;
        }
        
        public IPoolConfigurationProvider Create()
        {
            var localNodeId = _storageManager.LocalStorageAppliance.Id;
            var remotesPoolConfigProviders =
                new List<INodePoolConfigurationProvider>() { _localPoolConfigurationProvider };
            remotesPoolConfigProviders.AddRange
            (
                _storageManager.StorageAppliances.Values.Where(p => p.Id != localNodeId).ToList()
                    .Select(CreateRemotePoolConfigProvider)
            );
            // A new combined provider is built on each call, from the appliances present at that
            // moment.
            return new CommonPoolConfigurationProvider(remotesPoolConfigProviders, localNodeId);
        }
        
        private INodePoolConfigurationProvider CreateRemotePoolConfigProvider(IStorageAppliance remoteNode)
        {
            // Only the appliance id is passed on; the remote provider reaches that node through
            // the shared partner clients cache.
            return new RemotePoolConfigurationProvider(remoteNode.Id, _partnerClientsCache, _mapper);
        }
    }
}
