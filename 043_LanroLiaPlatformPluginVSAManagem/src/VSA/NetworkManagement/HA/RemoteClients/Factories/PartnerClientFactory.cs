/*
 * Builds a client for a partner storage node from its node ID. The ID is looked up among the
 * appliances known to the storage manager. The appliance's IP address and the caller's user
 * context then go to a new PartnerNodeClientFactory, together with the security provider. An
 * unknown ID stops the call before any client is built.
 */
using RemoteNodeClient;
using LanroLia.Common.Security;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Exceptions;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using System;
using System.Net.Http;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients.Factories
{
    public class PartnerClientFactory
    {
        private IStorageManager _storageManager;
        private ISecurityProvider _securityProvider;
        
        /// <summary>
        /// Reads the local appliance ID from the storage manager each time it is accessed.
        /// </summary>
        private string _localNodeId => _storageManager.LocalStorageAppliance.Id;

        public PartnerClientFactory(IStorageManager storageManager, ISecurityProvider securityProvider)
        {
            _storageManager = storageManager;
            _securityProvider = securityProvider;
        }

        public PartnerNodeClient Create(string nodeId, UserContext userContext)
        {
            IStorageAppliance remoteNode = GetAppliance(nodeId);
            return CreateNodeClient(remoteNode, userContext);
        }

        private IStorageAppliance GetAppliance(string nodeId)
        {
            // An unknown node ID throws ArgumentException instead of returning null, so Create
            // never hands back a client for an absent node.
            if (!_storageManager.StorageAppliances.TryGetValue(nodeId, out IStorageAppliance appliance))
            {
                throw new ArgumentException("Storage node with ID " + nodeId + " not found.");
            }
            return appliance;
        }

        private PartnerNodeClient CreateNodeClient(
            IStorageAppliance remoteNode,
            UserContext userContext)
        {

            // A new PartnerNodeClientFactory is created on every call.
            return new PartnerNodeClientFactory(_securityProvider).Create(remoteNode.Ip, userContext);
        }
    }
}
