/*
 * Sends high-availability network configuration commands for network adapters and maps the results
 * back into REST models. Each method maps its REST input to a plugin DTO with `Mapper` and
 * describes the target in an `EntityDescriptor` of type `NetworkAdapter`. It then runs the command
 * through a base-class executor: an unreferenced task for the asynchronous validation, and quick
 * referenced commands for preparing, validating and rolling back. Results are read from the
 * command response's result containers and mapped back with
 * `VSAManagmentRestProvider._componentsModelMapper`.
 */
using System.Collections.Generic;
using System.Linq;
using NLog;
using LanroLia.Common.Command;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using static LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.VSACommandMetadata;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Network;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;
using DtoHaNetworksConfig = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoHaNetworksConfig;
using DtoHaNetworksValidationConfig = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoHaNetworksValidationConfig;
using DtoNetworkValidationPreparingResult = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoNetworkValidationPreparingResult;
using DtoNetworkValidationResult = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoNetworkValidationResult;
using DtoTransaction = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoTransaction;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Network
{
    internal class HaNetworkService : DataServiceAdapterBase, IHaNetworkService
    {
        /// <summary>
        /// Class-level logger, written to only by the two validation methods.
        /// </summary>
        private ILogger _logger = LogManager.GetCurrentClassLogger();

        public HaNetworkService(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider) :
            base(sessionContext, pluginServiceProvider)
        {
        }

        /// <summary>
        /// Starts validation as a background task and returns its `AsyncOperationResult` rather
        /// than waiting for per-network results. The `name` is the distinct adapter names across
        /// every node. For example, nodes with adapters `A`, `B` and `B`, `C` give `"A, B, C"`.
        /// </summary>
        public AsyncOperationResult ValidateHaNetworkConfig(HaNetworksConfig networksConfig)
        {
            var name = string.Join(", ",
                networksConfig.Nodes
                    .SelectMany(a => a.Networks)
                    .Select(n => n.AdapterName).Distinct());
            
            // `EntityId` comes from the first node only, so `First()` throws if `Nodes` is empty.
            EntityDescriptor descriptor = new EntityDescriptor()
            {
                EntityId = networksConfig.Nodes.First().NodeId,
                EntityTypeInfo = VSACommandEntityType.NetworkAdapter,
                EntityName = name
            };

            _logger.Info("ValidateHaLocalNodeNetwork: adapters: " + name + ", Node: " + networksConfig.Nodes.First().NodeId);

            // Uses the same command id as `ValidateHaLocalNetwork`, but sends a
            // `DtoHaNetworksConfig` payload through the task executor instead of the quick path.
            return ExecuteUnreferencedTaskCommand(
                nameof(ValidateHaNetworkConfig),
                "VALIDATE_HA_NETWORK_CONFIG",
                descriptor,
                Mapper.Map<DtoHaNetworksConfig>(networksConfig));
        }

        public NetworkValidationPreparingResult PrepareHaLocalNodeNetwork(HaNetworksConfig networksConfig)
        {
            // Only the entity type is set here; unlike the validation methods, no id or adapter
            // name is attached.
            EntityDescriptor descriptor = new EntityDescriptor()
            {
                EntityTypeInfo = VSACommandEntityType.NetworkAdapter
            };

            var commandResponse = ExecuteReferencedCommand(
                nameof(PrepareHaLocalNodeNetwork),
                "PREPARE_HA_NETWORK_CONFIG",
                CommandExecutionType.Quick,
                descriptor,
                Mapper.Map<DtoHaNetworksConfig>(networksConfig));

            // Expects a single result container and reads its value as
            // `DtoNetworkValidationPreparingResult`.
            var result =
                CommandHelper.GetOperationResultContainer(commandResponse).GetValue<DtoNetworkValidationPreparingResult>();
            
            return VSAManagmentRestProvider._componentsModelMapper.Map<NetworkValidationPreparingResult>(result);
        }

        /// <summary>
        /// Reads the nodes through a cast to `HaNetworksConfig`, but maps the whole object as
        /// `DtoHaNetworksValidationConfig`, so the validation-specific fields are sent too.
        /// </summary>
        public IEnumerable<NetworkValidationResult> ValidateHaLocalNetwork(HaNetworksValidationConfig networksConfig)
        {
            var name = string.Join(", ",
                ((HaNetworksConfig)networksConfig).Nodes
                    .SelectMany(a => a.Networks)
                    .Select(n => n.AdapterName).Distinct());
            
            EntityDescriptor descriptor = new EntityDescriptor()
            {
                EntityId = ((HaNetworksConfig)networksConfig).Nodes.First().NodeId,
                EntityTypeInfo = VSACommandEntityType.NetworkAdapter,
                EntityName = name
           };
            
            _logger.Info("ValidateHaLocalNodeNetwork: adapters: " + name + ", Node: " + ((HaNetworksConfig)networksConfig).Nodes.First().NodeId);

            // The command is recorded under the name `"ValidateHaLocalNodeNetwork"`, which matches
            // the log text, not the method name.
            var commandResponse = ExecuteReferencedCommand(
                "ValidateHaLocalNodeNetwork",
                "VALIDATE_HA_NETWORK_CONFIG",
                CommandExecutionType.Quick,
                descriptor,
                Mapper.Map<DtoHaNetworksValidationConfig>(networksConfig));

            // Each result container in the response contributes one `DtoNetworkValidationResult`,
            // so the result count follows the response, not the input.
            var dtoResult =
                CommandHelper.GetOperationResultContainersList(commandResponse).Select(p =>
                    p.GetValue<DtoNetworkValidationResult>());
            return VSAManagmentRestProvider._componentsModelMapper.MapItems<NetworkValidationResult>(dtoResult);
        }


        /// <summary>
        /// Sends the given transactions, mapped one by one to `DtoTransaction`, and discards the
        /// command response.
        /// </summary>
        public void RollbackHaLocalNetwork(IEnumerable<Transaction> transactions)
        {
            EntityDescriptor descriptor = new EntityDescriptor()
            {
                EntityTypeInfo = VSACommandEntityType.NetworkAdapter,
            };

            ExecuteReferencedCommand(
                "RollbackHaLocalNodeNetwork",
                "ROLLBACK_HA_NETWORK_CONFIG",
                CommandExecutionType.Quick,
                descriptor,
                Mapper.MapItems<DtoTransaction>(transactions));
        }
    }
}
