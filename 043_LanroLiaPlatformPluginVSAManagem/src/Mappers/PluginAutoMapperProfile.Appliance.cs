/*
 * Registers the AutoMapper maps between the storage-management appliance configuration DTOs, the
 * REST API configuration models and the plugin's own storage configuration DTOs.
 * CreateApplianceConfigurationMapper only adds map definitions to the profile, and it runs when
 * the profile constructor calls it. Pairs declared with ReverseMap can be mapped both ways. The
 * REST model maps go one way only, into the plugin DTOs.
 */
using AutoMapper;
using PluginPersist.Entities;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace LanroLia.Platform.Plugin.VSAManagement.Mappers {
    public partial class PluginAutoMapperProfile {
        private void CreateApplianceConfigurationMapper() {
            // Uid, FileShares, Users, Network and Appliances stay at their defaults when mapping
            // from DtoApplianceConfiguration, so any value for them has to be filled in
            // separately. Ignoring them also keeps AutoMapper's configuration check from reporting
            // them as unmapped.
            CreateMap<DtoApplianceConfiguration, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageConfiguration>()
                .ForMember(d => d.Uid, o => o.Ignore())
                .ForMember(d => d.FileShares, o => o.Ignore())
                .ForMember(d => d.Users, o => o.Ignore())
                .ForMember(d => d.Network, o => o.Ignore())
                .ForMember(d => d.Appliances, o => o.Ignore())
                .ReverseMap();

            CreateMap<DtoFileShare, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoFileShareConfiguration>()
                .ReverseMap();

            CreateMap<LanroLia.Storage.Management.DTO.DtoPersistStoragePool,
                    LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoPoolConfiguration>()
                .ForMember(d => d.Disks, o =>
                    o.MapFrom(s => s.AllDiskWithInfo))
                .ReverseMap();

            CreateMap<LanroLia.Storage.Management.DTO.DtoPersistStorageDisk,
                    LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoDiskConfiguration>()
                .ReverseMap();

            CreateMap<LanroLia.Storage.Management.DTO.DtoPersistStorageVolume,
                    LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoVolumeConfiguration>()
                .ReverseMap();

            // Only Uid is ignored here, so every other DtoStorageConfiguration member is matched
            // by name. The one-way maps that follow cover the model types that have same-named
            // plugin DTO counterparts.
            CreateMap<global::RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.ApplianceConfigurationModel,
                    LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageConfiguration>()
                .ForMember(d => d.Uid, o => o.Ignore());

            CreateMap<FileShareConfigurationModel, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoFileShareConfiguration>();
            CreateMap<PoolConfigurationModel, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoPoolConfiguration>();
            CreateMap<VolumeConfigurationModel, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoVolumeConfiguration>();
            CreateMap<DiskConfigurationModel, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoDiskConfiguration>();
            CreateMap<UserConfigurationModel, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoUserConfiguration>();
            CreateMap<NetworkConfigurationModel, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoNetworkConfiguration>();
            CreateMap<AdapterConfigurationModel, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoAdapterConfiguration>();
            CreateMap<NodeConfigurationModel, LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoNodeConfiguration>();
        }
    }
}
