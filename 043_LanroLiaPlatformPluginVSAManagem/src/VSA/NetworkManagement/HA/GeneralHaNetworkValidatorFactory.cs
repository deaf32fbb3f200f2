/*
 * Builds an HaNetworkValidator for a requested connection validator type, holding the storage,
 * network, security and transaction services it needs. Each Create call makes a fresh
 * HaNetworkValidatorsFactory from the held services and asks it for the connection validator
 * matching the type and command context. It then hands that validator to HaNetworkValidator
 * together with the storage manager, VSA management and a node-id lookup delegate. One
 * MultiNodesNetworkManagement, built from the VSA management in the constructor, is shared by
 * every validator this instance creates.
 */
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Common.Command;
using LanroLia.Common.Security;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.NetworkManagement.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.ConnectionValidators;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    internal class GeneralHaNetworkValidatorFactory : IGeneralHaNetworkValidatorFactory
    {
        private IStorageManager _storageManager;
        private IVSANetworkManager _vsaNetworkManager;
        private INetworkAdapterProvider _networkAdapterProvider;
        private ISecurityProvider _securityProvider;
        private IVSAManagement _vsaManagement;
        private INetworkTransactionCoordinator _networkTransactionCoordinator;
        /// <summary>
        /// This field is not injected. It is created once in the constructor and reused by every
        /// inner factory.
        /// </summary>
        private  IMultiNodesNetworkManagement _nodesNetworkManagement;

        public GeneralHaNetworkValidatorFactory(IStorageManager storageManager, 
                                                IVSANetworkManager vsaNetworkManager, 
                                                ISecurityProvider securityProvider, 
                                                IVSAManagement vsaManagement, 
                                                INetworkTransactionCoordinator networkTransactionCoordinator,
                                                INetworkAdapterProvider networkAdapterProvider)
        {
            _storageManager = storageManager;
            _vsaNetworkManager = vsaNetworkManager;
            _securityProvider = securityProvider;
            _vsaManagement = vsaManagement;
            _networkTransactionCoordinator = networkTransactionCoordinator;
            _networkAdapterProvider = networkAdapterProvider;
            // It is built here rather than passed in, so it always wraps the same vsaManagement
            // instance this factory holds.
            _nodesNetworkManagement = new MultiNodesNetworkManagement(vsaManagement);
        }

        public HaNetworkValidator Create(ConnectionValidatorType connectionValidatorType, ICommandContext context)
        {
            // The stored fields are passed through as arguments. Besides these, the builder reads
            // only _nodesNetworkManagement and the lookup method from instance state.
            return CreateHaNetworkValidator(_storageManager, _vsaNetworkManager, _securityProvider, _vsaManagement, _networkTransactionCoordinator, connectionValidatorType, context, _networkAdapterProvider);

        }

        private HaNetworkValidator CreateHaNetworkValidator(  IStorageManager storageManager,
                                                              IVSANetworkManager vsaNetworkManager, 
                                                              ISecurityProvider securityProvider, 
                                                              IVSAManagement vsaManagement, 
                                                              INetworkTransactionCoordinator networkTransactionCoordinator,
                                                              ConnectionValidatorType connectionValidatorType,
                                                              ICommandContext context, 
                                                              INetworkAdapterProvider networkAdapterProvider)
        {               
            // A new inner factory is created per call, so nothing from one creation carries over
            // to the next except the shared multi-node manager.
            var factory = new HaNetworkValidatorsFactory(storageManager, vsaNetworkManager, securityProvider, networkTransactionCoordinator, _nodesNetworkManagement, networkAdapterProvider);
            return new HaNetworkValidator(factory.Create(connectionValidatorType, context), storageManager, 
                                          GetStorageApplianceById, vsaManagement);
        }
        /// <summary>
        /// This is passed as a delegate so HaNetworkValidator can resolve appliances by node id
        /// when needed. It reads the storage manager's collection at call time.
        /// </summary>
        private IStorageAppliance GetStorageApplianceById(string nodeId)
        {
            return _storageManager.StorageAppliances[nodeId];
        }
    }
}
