/*
 * Registers AutoMapper maps between plugin and common DTO types and the REST API models of the
 * remote interface provider. Maps from DTOs to REST models cover outgoing data such as adapter
 * action, role, settings and HA validation parameters. Several of these also get ReverseMap, so
 * the REST form converts back. The last group runs only from REST models to DTOs, for validation
 * results, compatible volumes and network validation state.
 */
using AutoMapper;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.DTO.Appliance.Network;
using AliasDtoCompatibleVolumes = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoCompatibleVolumes;
using AliasDtoNetworkValidationState = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha.DtoNetworkValidationState;
using AliasDtoNodeInfo = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance.DtoNodeInfo;
using AliasDtoNodeNetworkAdapterSettings = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.DtoNodeNetworkAdapterSettings;
using AliasDtoNodesNetworkAdapterSettings = LanroLia.Platform.Plugin.VSAManagement.DTO.Network.DtoNodesNetworkAdapterSettings;
using AliasDtoStorageNodeType = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageNodeType;
using AliasDtoValidateNodesResult = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoValidateNodesResult;

namespace LanroLia.Platform.Plugin.VSAManagement.Mappers
{
    public class RemoteApplianceMappingProfile : Profile
    {
        public RemoteApplianceMappingProfile()
        {
            // This map is one-way only, so action types convert to the REST model but never back.
            CreateMap<DtoNetworkAdapterActionType, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NetworkAdapterActionType>();

            CreateMap<DtoNetworkAdapterRoleType, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NetworkAdapterRoleType>().ReverseMap();
            CreateMap<DtoNetworkAdapterSettings, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NetworkAdapterSettings>()
                .ReverseMap();
            // NodeId on the REST model is excluded from mapping, so it stays at its default after
            // Map and has to be set separately. It also stops configuration validation from
            // reporting NodeId as unmapped.
            CreateMap<DtoNetworkAdapterSettings, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NetworkAdapterSettingsWithNodeId>()
                .IgnoreMember(d => d.NodeId);


            CreateMap<DtoNetworkAdapterIPv4Settings, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NetworkAdapterIPv4Settings>()
                .ReverseMap();
            CreateMap<AliasDtoNodesNetworkAdapterSettings, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NodesNetworkAdapterSettings>()
                .ReverseMap();
            CreateMap<AliasDtoNodeNetworkAdapterSettings, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.NodeNetworkAdapterSettings>()
                .ReverseMap();

            CreateMap<DTO.Storage.Appliance.DtoHaValidateConfigParams, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.HaValidateConfigParams>();
            CreateMap<AliasDtoNodeInfo, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.NodeInfo>();
            CreateMap<AliasDtoStorageNodeType, global::RENVITEC.InterfaceProvider.Rest.Api.Models.EditStorageNodeType>();

            CreateMap<DTO.Storage.Appliance.DtoHaValidateProtocol, global::RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.HaValidateProtocol>();

            // From here the direction flips: the REST model is the source, the DTO is the target,
            // and none of these maps has a reverse.
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.ValidateNodesResult, AliasDtoValidateNodesResult>()
                .IgnoreDtoBaseProperties();
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.CompatibleVolumes, AliasDtoCompatibleVolumes>();

            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA.NetworkValidationState, AliasDtoNetworkValidationState>();
        }
    }
}
