/*
 * Guards and submits the reset and run commands of the zero-day wizard against the local node. The
 * constructor stores the nodes provider and picks the settings service. It uses a stub when the
 * platform parameter "InterfaceProviderStub" exists, otherwise the shared singleton. Both commands
 * read the settings first and refuse to run when RunZeroDayWizard is false. They then look up the
 * local storage node and submit a referenced task command with it as an Appliance entity.
 */
using LanroLia.Common.Authentication;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Storage
{
    class ZeroDayWizardProvider : DataServiceAdapterBase, IZeroDayWizardProvider
    {
        /// <summary>
        /// Static, and reassigned by every constructor, so the choice made by the last constructed
        /// provider applies to all instances.
        /// </summary>
        static IZeroDayWizardService _zeroDayWizardService;
        IStorageNodesServiceProvider _nodesServiceProvider;

        public ZeroDayWizardProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider,
            IStorageNodesServiceProvider nodesServiceProvider) : base(sessionContext, pluginServiceProvider)
        {
            _nodesServiceProvider = nodesServiceProvider;
            _zeroDayWizardService = GetZeroDayWizardService();
        }
        
        public AsyncOperationResult Reset()
        {
            var settings = _zeroDayWizardService.GetZeroDayWizardSettings();
            // Only an explicit false blocks the command; null settings compare as not false and
            // the command proceeds.
            if (settings?.RunZeroDayWizard == false)
            {
                throw new Exception("This command is not allowed now.");
            }
            
            // If no node is marked local, GetLocalNode returns null and reading its Id throws.
            var localNode = this.GetLocalNode();
            var entity = new VSACommandMetadata.EntityDescriptor { EntityId = localNode.Id, EntityTypeInfo = VSACommandEntityType.Appliance, EntityName = localNode.NodeName };
            var res = this.ExecuteReferencedTaskCommand("ResetZeroDayWizard", "RESET_ZERO_DAY_WIZARD", entity);
            return res;
        }

        public AsyncOperationResult Run(ZeroDayWizardParams zeroDayWizardParams) 
        {
            var settings = _zeroDayWizardService.GetZeroDayWizardSettings();
            if (settings?.RunZeroDayWizard == false)
            {
                throw new Exception("This command is not allowed now.");
            }
            
            var localNode = GetLocalNode();
            // Uses the host name requested in the wizard's network settings when one is given,
            // otherwise the current node name.
            var entity = new VSACommandMetadata.EntityDescriptor { EntityId = localNode.Id, EntityTypeInfo = VSACommandEntityType.Appliance, EntityName = zeroDayWizardParams?.HostNetworkSettingsConfig?.HostName ?? localNode.NodeName };
            var res = ExecuteReferencedTaskCommand("RunZeroDayWizard", "RUN_ZERO_DAY_WIZARD", entity, Mapper.Map<DtoZeroDayWizardParams>(zeroDayWizardParams));
            return res;
        }

        IZeroDayWizardService GetZeroDayWizardService()
        {
            if (VSAManagmentRestProvider.Platform.Parameters.Exists("InterfaceProviderStub"))
            {
                return new DataServices.StubDataServices.StubZeroDayWizardService();
            }
            return ZeroDayWizardService.Instance;
        }

        private StorageNode? GetLocalNode()
        {
            // The local node is chosen by the IsLocal flag on the returned list, not by this
            // argument.
            const string localHost = "";
            var nodes = _nodesServiceProvider.GetStorageNodes(localHost);
            var localNode = nodes.FirstOrDefault(p => p.IsLocal);
            return localNode;
        }
    }
}
