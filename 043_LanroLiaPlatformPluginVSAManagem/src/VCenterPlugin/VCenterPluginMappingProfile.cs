/*
 * Declares AutoMapper conversions between the vCenter plugin's web-service models and the internal
 * DTO types, with members matched by name unless configured otherwise. Maps ending in ReverseMap
 * also convert in the other direction, which lets the status and VMFS-type enums go both ways.
 */
using AutoMapper;

using LanroLia.Platform.Plugin.VSAManagement.DTO.VCenterPlugin;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Integration;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Plugins.VMware;
using ApplianceChangesModel = RENVITEC.InterfaceProvider.Rest.Api.Models.ApplianceChangesModel;
using DatastoreModel = RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes.DatastoreModel;
using HostMountInfoModel = RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes.HostMountInfoModel;

namespace LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin
{
    public class VCenterPluginMappingProfile : Profile
    {
        public VCenterPluginMappingProfile()
        {
            CreateMap<DtoApplianceChanges, ApplianceChangesModel>();

            // Uid on the DTO is ignored in each of these maps, so mapping never fills it from the
            // source.
            CreateMap<VCenterPluginInfo, DtoVCenterPluginInfo>()
                .ForMember(d => d.Uid, c => c.Ignore());

            CreateMap<DtoEVCenterPluginStatus, EVCenterPluginStatus>()
                .ReverseMap();

            CreateMap<DtoEVmfsType, EVmfsType>()
                .ReverseMap();

            CreateMap<VCenterUser, DtoVCenterUser>()
                .ForMember(d => d.Uid, c => c.Ignore())
                .ReverseMap();

            CreateMap<DatastoreModel, DtoDatastore>()
                .ForMember(d => d.Uid, c => c.Ignore());

            CreateMap<HostMountInfoModel, DtoHostMountInfo>()
                .ForMember(d => d.Uid, c => c.Ignore());
        }
    }
}
