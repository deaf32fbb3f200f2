using LanroLia.Common.Storage;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using RemoteNodeClient;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.NetworkManagement.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement
{
    /// <summary>
    /// Holds the dependencies for both manager kinds and picks one per call. Each call builds a new
    /// manager, nothing is cached.
    /// </summary>
    internal class NodeFileShareManagerFactory : INodeFileShareManagerFactory
    {
        /// <summary>
        /// Partner client factory.
        /// </summary>
        private readonly IPartnerNodeClientFactory _partnerClientFactory;
        /// <summary>
        /// Local user controller.
        /// </summary>
        private readonly ILocalUserController _localUserController;
        /// <summary>
        /// Network events.
        /// </summary>
        private readonly INetworkEvents _networkEvents;
        /// <summary>
        /// Persist storage.
        /// </summary>
        private readonly IPersistStorage _persistStorage;
        /// <summary>
        /// Folder of the file-services scripts (null: the scripted manager's default).
        /// </summary>
        private readonly string _scriptsPath;

        /// <summary>
        /// Initialize the <see cref="NodeFileShareManagerFactory"/> instance.
        /// </summary>
        /// <param name="clientFactory">Partner client factory.</param>
        /// <param name="localUserController">Local user controller.</param>
        /// <param name="networkEvents">Network events.</param>
        /// <param name="pluginPersistStorage">Persist storage.</param>
        public NodeFileShareManagerFactory(IPartnerNodeClientFactory clientFactory, ILocalUserController localUserController, INetworkEvents networkEvents, IPersistStorage pluginPersistStorage, string scriptsPath = null)
        {
            _partnerClientFactory = clientFactory;
            _localUserController = localUserController;
            _networkEvents = networkEvents;
            _persistStorage = pluginPersistStorage;
            _scriptsPath = scriptsPath;
        }

        /// <inheritdoc />
        public IFileSharesManager CreateManager(string nodeId, IStorageManager storageManager, IModelsMapper mapper)
        {
            // Equals is ordinal and case-sensitive, so a node id that differs only in case from
            // the local appliance id is treated as remote. A null LocalStorageAppliance or Id
            // throws here.
            var localNode = storageManager.LocalStorageAppliance.Id.Equals(nodeId);

            // Only the local node gets the scripted manager with user, network and storage access.
            // Every other node id, including an unknown one, is served through the partner client.
            if(localNode)
                return new FileShareLocalScriptedManager(storageManager, mapper, _localUserController, _networkEvents, _persistStorage, _scriptsPath);
            return new FileShareRemoteManager(nodeId, mapper, storageManager, _partnerClientFactory);
        }
    }
}
