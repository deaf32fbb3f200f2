/*
 * Registers AutoMapper conversions between the REST API pool profile models and the storage
 * management DTOs. Most maps run one way, from API model to DTO. The physical disk identity map
 * and the available configuration to pool profile map also get a reverse map. Destination members
 * marked Ignore are not filled from the source and keep whatever value the destination already
 * has.
 */
using AutoMapper;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;
using LanroLia.Storage.Management.DTO;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using VsaProfiles = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using ExtendingMethods = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles.ExtendingMethods;
using GroupsSettings = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles.GroupsSettings;
using PhysicalDisk = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.PhysicalDisk;
using PoolProfileAvailability = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles.PoolProfileAvailability;
using PoolType = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.PoolType;
using SpaceSettings = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles.SpaceSettings;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles
{
    public class PoolConfigurationMapperProfile : Profile
    {
        /// <summary>
        /// AutoMapper runs this constructor when the profile is added to a mapper configuration, so
        /// every map here is defined once, at setup time.
        /// </summary>
        public PoolConfigurationMapperProfile()
        {
            CreateMap<PhysicalDiskIdentity, DtoPhysicalDiskIdentity>().ReverseMap();

            // The configured expression goes through IgnoreModelObjectNameProperty before
            // ReverseMap is called. The three ignores set here apply only to the PoolProfile
            // destination.
            MapperExtension.IgnoreModelObjectNameProperty<DtoPoolAvailableConfiguration, VsaProfiles.PoolProfile>(
                CreateMap<DtoPoolAvailableConfiguration, VsaProfiles.PoolProfile>()
                .ForMember(d => d.TargetDevicesInfo, c=> c.Ignore())
                .ForMember(d => d.AvailablePoolLayouts, c=> c.Ignore())
                .ForMember(d => d.Id, c=> c.Ignore())).ReverseMap();

            CreateMap<PoolProfileAvailability, PoolAvailableConfigurationAvailability>();

            CreateMap<VsaProfiles.AvailabilityProfilesInfo, AvailabilityProfilesInfo>();
            CreateMap<VsaProfiles.SuggestedPoolLayout, SuggestedPoolLayout>();

            // ControllerId is never copied from the API model, so it stays at its default after
            // mapping.
            CreateMap<VsaProfiles.TargetDevicesInfo, TargetDevicesInfo>()
                .ForMember(d => d.ControllerId, c => c.Ignore());

            // Five DTO members are ignored and stay unset. Name takes its value from DiskName
            // because the two property names differ.
            CreateMap<PhysicalDisk, StoragePhysicalDisk>()
                .ForMember(d => d.FreeBytes, c => c.Ignore())
                .ForMember(d => d.Uuid, c => c.Ignore())
                .ForMember(d => d.ControllerId, c => c.Ignore())
                .ForMember(d => d.IsSystem, c => c.Ignore())
                .ForMember(d => d.PartitionUuid, c => c.Ignore())
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.DiskName));

            CreateMap<VsaProfiles.SuggestedRules, SuggestedRules>();

            // Full names are needed because both namespaces declare an AvailablePoolLayout type.
            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.AvailablePoolLayout, LanroLia.Storage.Management.DTO.AvailablePoolLayout>();

            CreateMap<GroupsSettings, LanroLia.Storage.Management.DTO.GroupsSettings>();

            CreateMap<SpaceSettings, LanroLia.Storage.Management.DTO.SpaceSettings>();

            CreateMap<PoolType, LanroLia.Storage.Management.DTO.PoolType>();

            CreateMap<ExtendingMethods, LanroLia.Storage.Management.DTO.ExtendingMethods>();

            // This map runs one way only. It is separate from the reversible
            // DtoPoolAvailableConfiguration map above.
            CreateMap<VsaProfiles.PoolProfile, PoolAvailableConfiguration>();
        }
    }
}
