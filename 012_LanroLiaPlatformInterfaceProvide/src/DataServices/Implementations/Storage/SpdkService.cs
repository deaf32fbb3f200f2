/*
 * Exposes the SPDK settings and environment preparation of the local storage node by turning each
 * request into a named command against that node. Every public method first asks the storage nodes
 * provider for the node marked local, wraps its id and name in an entity descriptor typed as a
 * system service, and hands it to the base adapter's command helpers. Settings are mapped between
 * the REST model and the plugin DTO on the way in and out.
 */
using System.Linq;
using LanroLia.Common.Data.Model;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Spdk;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Nvme;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using EntityDescriptor = LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.VSACommandMetadata.EntityDescriptor;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage
{
    internal class SpdkService : DataServiceAdapterBase, ISpdkService
    {
        /// <summary>
        /// Source of the node list that GetLocalNode searches on each call; nothing is cached in
        /// this class.
        /// </summary>
        private readonly IStorageNodesServiceProvider _nodesServiceProvider;

        public SpdkService(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider, IStorageNodesServiceProvider nodesServiceProvider)
            : base(sessionContext, pluginServiceProvider)
        {
            _nodesServiceProvider = nodesServiceProvider;
        }

        public SpdkSettings GetSettings()
        {
            var localNode = GetLocalNode();
            // The node id comes from the ModelObject base, hence the cast; the descriptor tells
            // the command layer which node the settings belong to.
            var nodeEntity = new EntityDescriptor { EntityId = ((ModelObject)localNode).Id, EntityName = localNode.NodeName, EntityTypeInfo = LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.VSACommandEntityType.SystemService };
            var spdkSettings = ExecuteGetCommand<DtoSpdkSettings>("GetSpdkSettings", nodeEntity);

            return Mapper.Map<SpdkSettings>(spdkSettings);
        }

        public AsyncOperationResult ChangeSettings(SpdkSettings settings)
        {
            var localNode = GetLocalNode();
            var nodeEntity = new EntityDescriptor { EntityId = ((ModelObject)localNode).Id, EntityTypeInfo = LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.VSACommandEntityType.SystemService, EntityName = localNode.NodeName };

            // The REST settings are mapped to DtoSpdkSettings before sending, and the call returns
            // an asynchronous operation result instead of the new settings.
            return ExecuteUnreferencedTaskCommand("ChangeSpdkSettings", "CHANGE_SPDK_SETTINGS", nodeEntity, Mapper.Map<DtoSpdkSettings>(settings));
        }

        public AsyncOperationResult PrepareSpdkEnvironment()
        {
            var localNode = GetLocalNode();
            var nodeEntity = new EntityDescriptor { EntityId = ((ModelObject)localNode).Id, EntityTypeInfo = LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.VSACommandEntityType.SystemService, EntityName = localNode.NodeName };

            return ExecuteUnreferencedTaskCommand("PrepareSpdkEnvironment", "PREPARE_SPDK_ENVIRONMENT", nodeEntity);
        }

        #region private methods
        private RENVITEC.InterfaceProvider.Rest.Api.Models.StorageNode GetLocalNode()
        {
            // Fetches the full node list on every call; the first node with IsLocal set wins, and
            // null comes back when none is local.
            var nodes = _nodesServiceProvider.GetStorageNodes(string.Empty, false, false, false);
            var localNode = nodes.FirstOrDefault(p => p.IsLocal);

            return localNode;
        }
        #endregion
    }
}
