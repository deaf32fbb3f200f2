/*
 * Reads and changes node network adapter settings by running plugin commands from the base class
 * and mapping between plugin DTOs and REST or web models. Reads go through `ExecuteGetCommand`,
 * keyed by the calling method's name and, where given, a node id. The list-returning reads turn a
 * missing list into an empty sequence. Changes to adapter settings run as an unreferenced task
 * command whose command id depends on how many nodes are affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using static LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement.VSACommandMetadata;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Network;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;
using HostNetworkSettingsModel = LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.HostNetworkSettingsModel;
using DtoNodesNetworkAdapterSettings = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.DtoNodesNetworkAdapterSettings;
using DtoRdmaSupportInfo = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.DtoRdmaSupportInfo;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations.Network
{
    internal class NodeNetworkServiceProvider : DataServiceAdapterBase, INodeNetworkServiceProvider
    {
        public NodeNetworkServiceProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider) :
            base(sessionContext, pluginServiceProvider)
        {
        }
        
        /// <summary>
        /// Unwraps the command's `DtoList`; a null value or null `Items` gives an empty sequence
        /// instead of null.
        /// </summary>
        public IEnumerable<NetworkAdapter> GetNodeNetwork(string nodeId)
        {
            var result = ExecuteGetCommand(nameof(GetNodeNetwork), nodeId);
            var dtoValue = CommandHelper.GetOperationResultValue<DtoList<DtoNetworkAdapter>>(result)?.Items;
            
            if (dtoValue is null) return Enumerable.Empty<NetworkAdapter>();
            
            return VSAManagmentRestProvider._componentsModelMapper.MapItems<NetworkAdapter>(dtoValue);
        }

        /// <summary>
        /// Takes no node id and maps with `Mapper` into the web `HostNetworkSettingsModel`, not
        /// with the components mapper. A null DTO is passed to the mapper unchanged.
        /// </summary>
        public HostNetworkSettingsModel GetManagementAdapter()
        {
            var dtoValue = ExecuteGetCommand<DtoNetworkAdapter>(nameof(GetManagementAdapter));
            return Mapper.Map<HostNetworkSettingsModel>(dtoValue);
        }

        public AsyncOperationResult ChangeNodesNetworkAdapterSettings(NodesNetworkAdapterSettings settings)
        {
            // Joins the distinct adapter names over all nodes into the entity name. For example,
            // nodes changing `eth0` and `eth0`, `eth1` give `"eth0, eth1"`.
            var name = string.Join(", ",
                settings.NodeNetworkAdapterSettings
                    .SelectMany(a => a.AdapterSettings)
                    .Select(s => s.Name).Distinct());
            
            EntityDescriptor descriptor = new EntityDescriptor()
            {
                EntityId = settings.NodeNetworkAdapterSettings[0].NodeId,
                EntityTypeInfo = VSACommandEntityType.NetworkAdapter,
                EntityName = name
            };

            // Two or more node entries select the multi-node command; exactly one selects the
            // single-adapter command. For example, settings for nodes `n1` and `n2` give a count
            // of 2, which selects `CHANGE_NODES_NETWORK_ADAPTER_SETTINGS`.
            var nodesSettingsCount = settings.NodeNetworkAdapterSettings.Count();

            var commandName =
                nodesSettingsCount > 1
                    ? "CHANGE_NODES_NETWORK_ADAPTER_SETTINGS"
                    : "CHANGE_NETWORK_ADAPTER_SETTINGS";

            return ExecuteUnreferencedTaskCommand(
                nameof(ChangeNodesNetworkAdapterSettings),
                commandName,
                descriptor,
                Mapper.Map<DtoNodesNetworkAdapterSettings>(settings));
        }
        
        public IEnumerable<RdmaSupportInfo> GetRdmaSupport(string nodeId)
        {
            // The `?.` lets a null command value fall through to the empty-sequence return below.
            var dtoValue = ExecuteGetCommand<DtoList<DtoRdmaSupportInfo>>(nameof(GetRdmaSupport), nodeId)?.Items;
            
            if (dtoValue is null) return Enumerable.Empty<RdmaSupportInfo>();
            
            return VSAManagmentRestProvider._componentsModelMapper.MapItems<RdmaSupportInfo>(dtoValue);
        }
    }
}
