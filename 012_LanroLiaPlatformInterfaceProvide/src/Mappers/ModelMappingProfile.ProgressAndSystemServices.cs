/*
 * Registers AutoMapper maps for task progress, host power actions, licenses, system services,
 * event pages, storage volumes and storage alerts, as one part of the partial ModelMappingProfile.
 * CreateProgressAndSystemServiceMappers only registers the maps. The profile has to call it during
 * setup for the maps to exist, and the conversions run later, whenever a mapper maps between these
 * types.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using Microsoft.Extensions.Logging;
using LanroLia.Common.DTO.Events;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;
using ResourceDescriptionProvider = LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders.ResourceDescriptionProvider;
using Task = System.Threading.Tasks.Task;


namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Mappers {
    public partial class ModelMappingProfile : Profile {


        private void CreateProgressAndSystemServiceMappers() {
            

            CreateMap<DtoOperationProgress, EstimatedTaskProgress>()
                .ForMember(e => e.Stage, 
                    s => s.MapFrom(p => Enum.GetName(p.Stage.GetType(), p.Stage)))
                .ForMember(e => e.Elapsed, 
                    s => s.MapFrom(p => p.TaskStopwatch.Elapsed))
                .ForMember(e => e.PendingStages, 
                    c => c.Ignore());

            // Only SHUTDOWN (to Off) and REBOOT (to Reset) convert; any other value throws
            // ArgumentOutOfRangeException during mapping.
            CreateMap<LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params.HostPowerActionType, DtoPowerAction>()
                .ConvertUsing((value, _) => {
                    switch (value) {
                        case LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params.HostPowerActionType.SHUTDOWN:
                            return DtoPowerAction.Off;
                        case LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params.HostPowerActionType.REBOOT:
                            return DtoPowerAction.Reset;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(value), value, "Unknown enum value of the type: '" + value.GetType().FullName + "'.");
                    }
                });

            // Map the DtoLicenseInfo to StorageNodeLicense
            CreateMap<DtoLicenseInfo, StorageNodeLicense>()
                .ForMember(destination => destination.LicenseEvalMode,
                source => source.MapFrom(src => !src.LicenseInstalled));

            // AvailableActions is not mapped, so it keeps the value the DTO has after
            // construction.
            CreateMap<LanroLia.Platform.InterfaceProvider.VSAManagement.Models.SystemService, Plugin.VSAManagement.DTO.SystemService.DtoSystemService>()
                .ForMember(dto => dto.AvailableActions, c => c.Ignore());

            CreateMap<Plugin.VSAManagement.DTO.SystemService.DtoSystemService, LanroLia.Platform.InterfaceProvider.VSAManagement.Models.SystemService>()
                .ForMember(api => api.Autostart, m => m.MapFrom(dto => (int)dto.Autostart != (int)DtoSystemAutostartState.Disabled ? DtoSystemAutostartState.Enabled : DtoSystemAutostartState.Disabled));
            

            // The page container is built through its constructor. Its items are mapped by the
            // current mapper, its resource id comes from EventLogsModel, and its page size, page
            // number and total row count come from the source page.
            CreateMap<DtoCollectionPage<DtoEvent>, CollectionPageContainer<EventModel>>()
                .ConstructUsing((source, context) =>
                new CollectionPageContainer<EventModel>(
                    context?.Mapper?.Map<IEnumerable<EventModel>>(source.Items),
                    ResourceDescriptionProvider.GetResourceId<EventLogsModel>(),
                    source.PageSize,
                    source.PageNumber,
                    source.TotalRowCount));
            
            CreateMap<DtoCollectionPage<DtoEvent>, CollectionPageContainer<EventModel>>()
                .ForMember(e => e.Id, c => c.Ignore());

            CreateMap<DtoStorageVolume, StorageVolume>()
                .ForMember(m => m.Id, s => s.MapFrom(dtoVolume => dtoVolume.VolumeName));

            // Id on the volume info DTO is not mapped from the model and keeps its default.
            CreateMap<VolumeInfoModel, DtoVolumeInfo>()
                .ForMember(dtoVolume => dtoVolume.Id, config => config.Ignore());

            // The alert model's Id is likewise left unmapped.
            CreateMap<DtoStorageAlert, AlertModel>()
                .ForMember(dtoVolume => dtoVolume.Id, config => config.Ignore());

            
            
            
        }
    }
}
