/*
 * Registers AutoMapper type maps that convert between API request and response models and the Dto
 * types used by the storage management layer, in both directions. All maps are declared in the
 * constructor, which runs when the profile is added to a mapper configuration. Each CreateMap call
 * adds a source and destination pair, and the chained ForMember, ConstructUsing and ConvertUsing
 * calls say how that destination is built and filled. Request parameters and settings mostly flow
 * model to Dto, results flow Dto to model, and ReverseMap adds the opposite direction where both
 * are needed. Helper builders called from the same constructor add their maps to this same
 * profile.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AutoMapper;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.Widgets.Models;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets.Implementation.ResourceUsage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Utils;
using LanroLia.Utils;
using LanroLia.Utils.Extensions;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network.HA;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Spdk;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.DataRepositories.DataProviders;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.DistributedLock;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Nvme;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Version;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.DTO.Appliance.Network;
using DtoNetworkAdapterActionType = LanroLia.Common.DTO.Appliance.Network.DtoNetworkAdapterActionType;
using DtoWipeDisksParams = LanroLia.Storage.Management.DTO.DtoWipeDisksParams;
using DtoVirtualVolumeRegisterParams = LanroLia.Storage.Management.DTO.DtoVirtualVolumeRegisterParams;
using DtoVirtualVolumePartnerInfo = LanroLia.Storage.Management.DTO.DtoVirtualVolumePartnerInfo;
using DtoVirtualVolumeCompletedParams = LanroLia.Storage.Management.DTO.DtoVirualVolumeCompletedParams;
using LanroLia.Common.DTO.Events;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Mappers
{
    public partial class ModelMappingProfile : Profile
    {
        /// <summary>
        /// Any destination member that is neither mapped by name nor configured here is reported by
        /// AutoMapper's configuration validation when that validation is run. So a property added
        /// to a model or Dto needs either a matching source name or an explicit ForMember or Ignore
        /// in this constructor.
        /// </summary>
        public ModelMappingProfile()
        {
            // The repeated maps of CreateProgressAndSystemServiceMappers go first, so the maps below replace them.
            CreateProgressAndSystemServiceMappers();
            #region Common
            // A map with no ForMember relies on AutoMapper's name matching and flattening alone.
            // Renaming a property on either side stops it from being copied, without any change to
            // this line.
            CreateMap<PaginationParams, DtoPaginationParams>();
                
            CreateMap<OrderType, DtoOrderType>();

            // Id is ignored on the model side, so the mapped model keeps whatever Id it was
            // constructed with. IgnoreModelObjectNameProperty is applied as well. This Id-ignore
            // plus IgnoreModelObjectNameProperty pattern recurs for many response models below.
            CreateMap<DtoSaveZipLogsSettings, SaveZipLogsModel>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();

            CreateMap<DtoLogSettings, LogSettingsModel>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();

            CreateMap<DtoNodePerformance, NodePerformance>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();

            // These performance maps carry no rules, so every member pairs up by name between the
            // Dto and the model type.
            CreateMap<DtoPerformanceTimeRange, PerformanceTimeRange>();
            CreateMap<DtoPerformanceDataColumnInfo, PerformanceDataColumnInfo>();
            CreateMap<DtoPerformanceValuesRange, PerformanceValuesRange>();
            CreateMap<DtoPerformanceRecord, PerformanceRecord>();
                
            // Calls chained after ReverseMap configure the reverse direction. Here the Id and
            // HypervisorType ignores apply only from Dto to model, while IgnoreDtoBaseProperties
            // applies only from model back to DtoServiceHostSettings.
            CreateMap<DtoServiceHostSettings, ServiceHostSettingsModel>()
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.HypervisorType, c => c.Ignore())
                .IgnoreModelObjectNameProperty()
                .ReverseMap()
                .IgnoreDtoBaseProperties();
            #endregion

            // The EventModel is built by wrapping the whole source event, with its Uid, in a
            // DtoEventInfo passed to the constructor. ForAllMembers Ignore stops AutoMapper from
            // then overwriting any member by name, so the constructor is the only place values
            // come from.
            CreateMap<DtoEvent, EventModel>()
                .ConstructUsing((s) => new EventModel(new DtoEventInfo { Uid = s.Uid, Event = s }))
                .ForAllMembers(opt => opt.Ignore());

            // Only the model-to-Dto direction skips the Dto base members, and only the reverse
            // direction ignores the model's Id.
            CreateMap<PerformanceDataQuery, DtoPerformanceDataQuery>()
                .IgnoreDtoBaseProperties()
                .ReverseMap()
                .ForMember(d => d.Id, c => c.Ignore());

            CreateMap<TimePeriod, DtoTimePeriod>();

            
            // This is an open generic map, registered once for every element type. Mapping any
            // closed DtoList<T> to a ModelCollection<T> is handed to the converter type rather
            // than to member-by-member copying.
            CreateMap(typeof(DtoList<>), typeof(ModelCollection<>)).ConvertUsing(typeof(DtoListToModelCollectionConverter<,>));
            // IncludeAllDerived makes AutoMapper pick the map for a more derived pair when a
            // source typed as this base holds a derived instance. Without it, such an instance
            // would be mapped as the base type only.
            CreateMap<DtoSummaryWidgetData, SummaryWidgetData>().IncludeAllDerived();
            CreateMap<DtoVirtualDiskAvailabilityWidgetData, VirtualDiskAvailabilityWidgetData>().IncludeAllDerived();
            // The destination types are written with their full namespace, which is not among the
            // using directives above.
            CreateMap<DtoResourceUsageWidgetData, Platform.InterfaceProvider.VSAManagement.Widgets.REST_models.ResourceUsage.ResourceUsageWidgetData>().IncludeAllDerived();
            CreateMap<DtoResourceSource, Platform.InterfaceProvider.VSAManagement.Widgets.REST_models.ResourceUsage.ResourceSource>().IncludeAllDerived();

            CreateMap<DtoWidget, Widget>()
                .ForMember(d=>d.Id, c=>c.Ignore());
            CreateMap<DtoWidgetData, WidgetData>().IncludeAllDerived();
            // The widget state is converted by an explicit switch rather than by AutoMapper's enum
            // handling. Any EWidgetState value without an arm, such as a newly added member,
            // throws ArgumentOutOfRangeException at map time instead of producing an unrelated
            // StateEnum value.
            CreateMap<EWidgetState, StateEnum>()
                .ConvertUsing((value, dest) => value switch
                {
                    EWidgetState.Enabled => StateEnum.EnabledEnum,
                    EWidgetState.Disabled => StateEnum.DisabledEnum,
                    _ => throw new ArgumentOutOfRangeException(nameof(value), value, $"Unknown enum value of the type: '{typeof(EWidgetState)}'.")
                });

            // The Id rule only restates the by-name match. DiskName is the one member that needs a
            // rename from Name.
            CreateMap<DtoPhysicalDisk, PhysicalDisk>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.DiskName, o => o.MapFrom(s => s.Name));

            // The two adapter directions are declared separately instead of with ReverseMap
            // because each has its own renames. Description comes from NetworkDescription here,
            // while Uid is left unset on the Dto.
            CreateMap<NetworkAdapter, DtoNetworkAdapter>()
                .ForMember(d => d.Uid, c => c.Ignore())
                .ForMember(d => d.Description, s => s.MapFrom(p => p.NetworkDescription));

            CreateMap<NetworkAdapterIPv4Properties, DtoNetworkAdapterIPv4Properties>()
                .ForMember(d => d.Uid, c => c.Ignore());

            // Name and Description are renamed to their model counterparts. A renamed member has
            // to be changed both here and in the opposite map above.
            CreateMap<DtoNetworkAdapter, NetworkAdapter>()
                .ForMember(d => d.Id, s => s.MapFrom(p => p.Id))
                .ForMember(d => d.NetworkName, s => s.MapFrom(p => p.Name))
                .ForMember(d => d.NetworkDescription, s => s.MapFrom(p => p.Description));

            // Settings are flattened out of the nested IPv4Properties. AutoMapper adds null checks
            // to MapFrom expressions, so an adapter whose IPv4Properties is null yields default
            // values for all five of those members rather than an exception. AdapterName is taken
            // from Name.
            CreateMap<DtoNetworkAdapter, HostNetworkSettingsModel>()
                .ForMember(d => d.IpAddress, o => o.MapFrom(s => s.IPv4Properties.IpAddress))
                .ForMember(d => d.AdapterName, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.DefaultGateway, o => o.MapFrom(s => s.IPv4Properties.Gateway))
                .ForMember(d => d.SubnetMask, o => o.MapFrom(s => s.IPv4Properties.SubnetMask))
                .ForMember(d => d.PrefferedDns, o => o.MapFrom(s => s.IPv4Properties.DnsServers))
                .ForMember(d => d.EnabledDhcp, o => o.MapFrom(s => s.IPv4Properties.IsDhcpEnabled));

            CreateMap<DtoNetworkAdapterIPv4Properties, NetworkAdapterIPv4Properties>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();

            CreateMap<DtoNetworkAdapterActionType, NetworkAdapterActionType>();
            // ReverseMap also registers the Dto-to-model direction of the role enum, so both
            // directions exist from this single line.
            CreateMap<DtoNetworkAdapterRoleType, NetworkAdapterRoleType>().ReverseMap();

            CreateMap<DtoNetworkAdapterSettings, NetworkAdapterSettings>().ReverseMap();

            CreateMap<DtoNetworkAdapterIPv4Settings, NetworkAdapterIPv4Settings>()
                .ReverseMap();
            CreateMap<NodesNetworkAdapterSettings, DtoNodesNetworkAdapterSettings>();
            CreateMap<NodeNetworkAdapterSettings, DtoNodeNetworkAdapterSettings>();

            // The HA network configuration types flow only toward the Dto side. There is no result
            // map back for these classes.
            CreateMap<HaNetworksConfig, DtoHaNetworksConfig>();
            CreateMap<HaNetworksValidationConfig, DtoHaNetworksValidationConfig>();
            CreateMap<ConnectionValidationType, DtoConnectionValidationType>();
            CreateMap<HaNodeNetworkConfig, DtoHaNodeNetworkConfig>();
            CreateMap<HaNetworkConfig, DtoHaNetworkConfig>();

            CreateMap<DtoNetworkValidationResult, NetworkValidationResult>();
            CreateMap<DtoValidationAdaptersDescription, ValidationAdaptersDescription>();
            
            CreateMap<DtoNodeHaNetworkConfig, NodeHaNetworkConfig>();

            CreateMap<DtoNetworkValidationPreparingResult, NetworkValidationPreparingResult>();
            CreateMap<DtoTransaction, Transaction>().ReverseMap();
            CreateMap<DtoRdmaSupportInfo, RdmaSupportInfo>();

            // Both directions of ApplianceStatus are declared as two separate maps, which has the
            // same effect as one ReverseMap.
            CreateMap<DtoApplianceStatus, ApplianceStatus>();
            CreateMap<ApplianceStatus, DtoApplianceStatus>();

            CreateMap<SyncInterfaceType, DtoSyncInterfaceType>()
                .ReverseMap();

            // The Dto is built through its constructor, which takes the type converted by the
            // SyncInterfaceType map declared just above, so that map must exist. After
            // construction, AutoMapper still fills any writable members whose names match.
            // ReverseMap adds the DtoSyncInterface-to-SyncInterface direction by names only; the
            // constructor rule applies only in this direction.
            CreateMap<SyncInterface, DtoSyncInterface>()
                .ConstructUsing((SyncInterface source, ResolutionContext context) =>
                    new DtoSyncInterface(context.Mapper.Map<DtoSyncInterfaceType>(source.Type),source.Ip))
                .ReverseMap();

            CreateMap<GeneralLicenseType, DtoGeneralLicenseType>();

            CreateMap<DtoAvailabilityStatus, AvailabilityStatusType>();

            // StatusInfo is built through its constructor from the availability status and message.
            CreateMap<DtoAvailabilityStatusInfo, StatusInfo>()
                .ConstructUsing((source, context) =>
                    new StatusInfo(source.AvailabilityStatus, source.Message));

            CreateMap<DtoHardwareInfo, HardwareInfo>();
            // The node Id comes from the Dto's Uid, not from a member named Id. AvailabilityStatus
            // goes through whatever map is registered from DtoAvailabilityStatusInfo to that
            // member's type. IgnoreModelObjectNameProperty is applied as for the other node-level
            // models.
            CreateMap<DtoStorageNode, StorageNode>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Uid))
                .ForMember(d => d.AvailabilityStatus, o => o.MapFrom(s => s.AvailabilityStatusInfo))
                .ForMember(d => d.NetworkAdapters, o => o.MapFrom(s => s.NetworkAdapters))
                .IgnoreModelObjectNameProperty();

            // LicenseInstalled is the negation of the Dto flag: LicenseNotInstalled = true gives
            // LicenseInstalled = false. LicenseName is taken from ProductName.
            CreateMap<DtoNodeLicense, StorageNodeLicense>()
                .ForMember(d => d.LicenseInstalled, o => o.MapFrom(s => !s.LicenseNotInstalled))
                .ForMember(d => d.LicenseName, o => o.MapFrom(s => s.ProductName));
            CreateMap<DtoLicenseFlags, LicenseFlags>();

            CreateMap<DtoStorageNodeType, EditStorageNodeType>();
            // Uid is not supplied by the incoming credentials model and stays unset on the Dto.
            CreateMap<ApplianceCredentials, DtoApplianceCredentials>()
                .ForMember(d => d.Uid, c => c.Ignore());

            CreateMap<DtoApplianceCompability, ApplianceCompability>();
            CreateMap<DeleteAppliance, DtoDeleteAppliance>();

            CreateMap<DtoValidateNodesResult, ValidateNodesResult>();
            CreateMap<DtoCompatibleVolumes, CompatibleVolumes>();
            CreateMap<DtoFixConnectivityResult, FixConnectivityInfoResult>();
            CreateMap<DtoFixConnectivityInfo, FixConnectivityInfo>();
            CreateMap<DtoAddApplianceInfo, AddApplianceInfo>();
            CreateMap<DtoJoinSettings, JoinSettings>();
            
            // The node identifier is named NodeId on the model and Uid on the Dto, and this map
            // and the one below carry it across in each direction. Renaming it needs both maps
            // changed.
            CreateMap<DtoAddAppliance, AddAppliance>()
                .ForMember(d => d.NodeId, o => o.MapFrom(s => s.Uid));
            CreateMap<AddAppliance, DtoAddAppliance>()
                .ForMember(d => d.Uid, o => o.MapFrom(s => s.NodeId));

            CreateMap<DtoJoinPartnerToken, JoinPartnerToken>();
            CreateMap<GetJoinPartnerToken, DtoGetJoinPartnerToken>()
                .ForMember(d => d.Uid, c => c.Ignore());
            CreateMap<UpdateDataConfig, DtoUpdateDataConfig>();


            // The destination types in these three maps are the using aliases declared at the top,
            // which resolve to types from the LanroLia.Storage.Management.DTO namespace. In
            // particular, DtoVirtualVolumeCompletedParams resolves to
            // DtoVirualVolumeCompletedParams in that namespace.
            CreateMap<VirtualVolumeRegisterParams, DtoVirtualVolumeRegisterParams>();
            CreateMap<VirtualVolumePartnerInfo, DtoVirtualVolumePartnerInfo>();
            CreateMap<VirtualVolumeCompletedParams, DtoVirtualVolumeCompletedParams>();
            CreateMap<HaSynchronizationParams, DtoHaSynchronizationParams>();
            CreateMap<HaSyncPriorityEnum, DtoHaSyncPriorityEnum>();
            CreateMap<EditHaSyncPriority, DtoEditHaSyncPriority>();
            CreateMap<HaPartnerDeleteParams, DtoDeleteHaPartnerParams>();
            CreateMap<EditMaintenanceModeParams, DtoEditMaintenanceMode>();

            CreateMap<HaPartnerAddParams, DtoAddHaPartnerParams>();
            // The partner result travels from Dto to model with the usual Id ignore and
            // IgnoreModelObjectNameProperty.
            CreateMap<DtoAddPartnerResultInfo, AddPartnerResultInfo>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();

            CreateMap<VirtualVolumeCreateParams, DtoVirtualVolumeCreateParams>();

            CreateMap<SynchronizationJournalType, DtoSynchronizationJournalType>();
            CreateMap<FailoverStrategyType, DtoFailoverStrategyType>();

            // The NVMe-oF creation parameters map by name. TargetAddress is the only one of these
            // with a reverse direction.
            CreateMap<NvmfVirtualVolumeCreationParams, DtoNvmfVirtualVolumeCreationParams>();
            CreateMap<TargetAddress, DtoTargetAddress>().ReverseMap();

            CreateMap<HaNvmfVirtualVolumeCreationParams, DtoHaNvmfVirtualVolumeCreationParams>();
            CreateMap<NvmfHaPartnerConfig, DtoNvmfHaPartnerConfig>();
            CreateMap<TransportType, DtoTransportType>();
            CreateMap<NvmfHaDeviceCreationParams, DtoNvmfHaDeviceCreationParams>();
            CreateMap<HaNvmfPartnerCreationConfig, DtoHaNvmfPartnerCreationConfig>();

            CreateMap<NvmfHaPartnerDeletionParams, DtoNvmfHaPartnerDeletionParams>();
            CreateMap<NvmfHaDeviceIdentity, DtoNvmfHaDeviceIdentity>();

            CreateMap<VirtualVolumeNode, DtoVirtualVolumeNode>();
            

            CreateMap<VirtualVolumeDeleteParamsModel, DtoVirtualVolumeDeleteParams>();
            CreateMap<StorageNodeParams, DtoStorageNodesPriority>();

            CreateMap<HaCommunicationChannel, DtoHaCommunicationChannel>();

            CreateMap<HaCommunicationChannelsConfig, DtoHaCommunicationChannelsConfig>();

            CreateMap<HaPartnerCommunicationChannels, DtoHaPartnerCommunicationChannels>();
            // Disks and HotSpareDisks are filled from the Dto's id collections. Each element is
            // converted to the model's element type by AutoMapper's collection mapping. PoolName
            // is taken from Name.
            CreateMap<DtoStoragePool, StoragePool>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.PoolName, o => o.MapFrom(s => s.Name))
                .ForMember(d => d.Disks, o => o.MapFrom(s => s.DisksId))
                .ForMember(d => d.HotSpareDisks, o => o.MapFrom(s => s.HotSpareDisksId));
            
            CreateMap<PartnerHaCommunicationChannelsConfig, DtoPartnerHaCommunicationChannelsConfig>();
            CreateMap<PartnerCommunicationChannels, DtoPartnerCommunicationChannels>();
            CreateMap<PartnerHaChannelConfig, DtoPartnerHaChannelConfig>();

            CreateMap<DtoPersistStorageDisk, PersistStorageDiskModel>();
            CreateMap<DtoResyncStatus, ResyncStatus>();
            CreateMap<DtoMiverelInterface, MiverelSyncInterface>();
            
            // The volume's model Name comes from VolumeName. The Id rule only restates the by-name
            // match.
            CreateMap<DtoVirtualVolume, VirtualVolume>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.VolumeName));
            CreateMap<DtoSessionAndACL, SessionAndACL>();
            CreateMap<DtoSessionProtocol, SessionProtocol>();
            
            CreateMap<DtoSessionStatus, SessionStatus>();

            CreateMap<DtoSessionAndACLType, SessionAndACLType>();
            
            // VirtualDisk
            CreateMap<ChangeSyncStrategyModel, DtoChangeSyncStrategyParams>();
            CreateMap<NodeSyncJournalModel, DtoNodeSyncJournal>();
            CreateMap<DtoSynchronizationState, SynchronizationState>();
            CreateMap<DtoSyncStatus, SyncStatus>();
            CreateMap<DtoMiverelHaNodeType, MiverelHaNodeTypeModel>();
            CreateMap<DtoPoolType, PoolType>();
            
            // Status is derived from the Dto's boolean ApplianceStatus: true gives
            // ApplianceRunning and false gives ApplianceNotRunning. The MapMembers action then
            // fills the members that need logic.
            CreateMap<DtoVirtualDiskAppliance, VirtualDiskApplianceModel>()
                .ForMember(d => d.Status, s => s.MapFrom(p => p.ApplianceStatus ? ApplianceStatus.ApplianceRunning : ApplianceStatus.ApplianceNotRunning))
                .MapMembers((desc, src, context) =>
                {
                    // SynchronizationState is rebuilt only when the source has one, and otherwise
                    // keeps whatever it already holds. Each nullable numeric value that is null
                    // becomes -1, and IsWaitingAutosync falls back to the default of its type.
                    if (src.SynchronizationState != null)
                    {
                        desc.SynchronizationState = new SynchronizationState
                        {
                            SynchronizedBytes = src?.SynchronizationState?.SynchronizedBytes ?? -1,
                            SynchronizedPercents = src?.SynchronizationState?.SynchronizedPercents ?? -1,
                            SyncStatus = context.Mapper.Map<SyncStatus>(src?.SynchronizationState?.SyncStatus),
                            EstimatedTimeSecond = src?.SynchronizationState?.EstimatedTimeSecond ?? -1,
                            NotSynchronizedBytes = src?.SynchronizationState?.NotSynchronizedBytes ?? -1,
                            IsWaitingAutosync = src?.SynchronizationState?.IsWaitingAutosync ?? default
                        };
                    }

                    // This line reads desc.Status and desc.HaNodeType, so it relies on those
                    // members already being filled when the action runs. Free size is copied only
                    // for a running appliance, otherwise it is -1. For an Ch node it is then
                    // forced to 0, whatever the status: a stopped appliance reporting 500 gives
                    // -1, and a running Ch node gives 0.
                    desc.VolumeFreeSizeBytes = (desc.Status == ApplianceStatus.ApplianceRunning) is true ? src.VolumeFreeSizeBytes : -1;
                    if (desc.HaNodeType is MiverelHaNodeTypeModel.Ch)
                        desc.VolumeFreeSizeBytes = 0;
                })
                .ForMember(d => d.PoolType, o => o.MapFrom(s => s.PoolType));

            CreateMap<DtoPoolAvailableConfiguration, PoolProfile>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();

            CreateMap<DtoPoolProfileAvailability, PoolProfileAvailability>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();

            CreateMap<DtoAvailabilityProfilesInfo, AvailabilityProfilesInfo>();

            CreateMap<DtoSuggestedPoolLayout, SuggestedPoolLayout>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();

            // DisksIds is a projection of the Ids of the source disks. For example, disks with Ids
            // 3 and 7 give DisksIds of 3 and 7, in the same order.
            CreateMap<DtoTargetDevicesInfo, TargetDevicesInfo>()
                .ForMember(d => d.DisksIds, o => o.MapFrom(s => s.Disks.Select(disk => disk.Id)));

            CreateMap<DtoSuggestedRules, SuggestedRules>();


            CreateMap<DtoAvailablePoolLayout, AvailablePoolLayout>();
            CreateMap<DtoGroupsSettings, GroupsSettings>();
            CreateMap<DtoSpaceSettings, SpaceSettings>();
            // ExtendingMethods is written with its full namespace to pick the pool-profile model
            // type as the destination.
            CreateMap<DtoExtendingMethods, RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles.ExtendingMethods>();
            
            // The pool, event and disk request parameters below all flow model to Dto and skip the
            // Dto base members through IgnoreDtoBaseProperties.
            CreateMap<DeletePoolParams, DtoDeletePoolParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<CreationPoolParamsModel, DtoCreationPoolParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<CreationPoolsParamsModel, DtoCreationPoolsParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<EventDataQuery, DtoEventDataQuery>()
                .IgnoreDtoBaseProperties();
            CreateMap<EditingPoolParams, DtoEditingPoolParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<RebuildPoolParams, DtoRebuildPoolParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<WipeDisksParams, DtoWipeDisksParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<DeleteDiskParams, DtoDeleteDisksParams>()
                .IgnoreDtoBaseProperties();
            // DiskIdentity maps to two different Dto types that share a short name. The second one
            // is named by its full namespace, so callers choose between them by the destination
            // type they request.
            CreateMap<DiskIdentity, DtoDiskIdentity>();
            CreateMap<DiskIdentity, LanroLia.Storage.Management.DTO.DtoDiskIdentity>();

            CreateMap<FileUploadModel, DtoFileUpload>()
                .IgnoreDtoBaseProperties();
            CreateMap<DtoActivateLicenseOperationResult, ActivateLicenseOperationResultModel>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();
            CreateMap<DtoDetailedResult, DetailedResult>();

            // The time zone settings are renamed on the way to the Dto: TimeZone becomes
            // TimeZoneId, TimeSyncMode becomes DateTimeSynchronizationMode, and NtpServersIp
            // becomes NtpServers.
            CreateMap<HostTimeZoneConfig, DtoTimeZoneSettings>()
                .ForMember(d => d.TimeZoneId, c => c.MapFrom(s => s.TimeZone))
                .ForMember(d => d.DateTimeSynchronizationMode, c => c.MapFrom(s => s.TimeSyncMode))
                .ForMember(d => d.NtpServers, c => c.MapFrom(s => s.NtpServersIp))
                .IgnoreDtoBaseProperties();

            // HostName is pulled up from the nested HostNetworkSettingsConfig. The other members
            // match by name.
            CreateMap<ZeroDayWizardParams, DtoZeroDayWizardParams>()
                .ForMember(d => d.HostName, o => o.MapFrom(s => s.HostNetworkSettingsConfig.HostName));

            CreateMap<AdministrationLoginParams, DtoAdministrationLoginParams>();

            // IncludeAllDerived lets derived progress Dtos use their own registered maps when
            // mapped through this base pair.
            CreateMap<DtoCommandProgress, TaskProgress>()
                .IncludeAllDerived()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();
            
            // CurrentOperation is the member name of Stage, looked up through Stage's runtime enum
            // type. Enum.GetName returns null for a value that has no named constant. TimeElapsed
            // is read from the stopwatch at the moment of mapping, so it is a snapshot that does
            // not advance afterward.
            CreateMap<DtoOperationProgress, EstimatedTaskProgress>()
                .ForMember(d => d.CurrentOperation, o => o.MapFrom(s => Enum.GetName(s.Stage.GetType(), s.Stage)))
                .ForMember(d => d.TimeElapsed, o => o.MapFrom(s => s.TaskStopwatch.Elapsed))
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();
            
            CreateMap<HostPowerStateParam, DtoPowerStateSettings>()
                .IgnoreDtoBaseProperties();
            // Only SHUTDOWN and REBOOT are translated, to Off and Reset respectively. Any other
            // HostPowerActionType value throws ArgumentOutOfRangeException during mapping.
            CreateMap<HostPowerActionType, DtoPowerAction>()
                .ConvertUsing((value, dest) => value switch
                {
                    HostPowerActionType.SHUTDOWN => DtoPowerAction.Off,
                    HostPowerActionType.REBOOT => DtoPowerAction.Reset,
                    _ => throw new ArgumentOutOfRangeException(nameof(value), value, $"Unknown enum value of the type: '{value.GetType().FullName}'.")
                });
            
            CreateMap<VirtualVolumeEditParams, DtoVirtualVolumeEditParams>();

            CreateMap<ChangeAccessRightsParamsModel, DtoChangeAccessRightsParams>();

            CreateMap<AccessRightsAction, DtoAccessRightsAction>();

            // This is the opposite direction of the inversion: LicenseEvalMode is the negation
            // of the source's LicenseInstalled.
            CreateMap<DtoLicenseInfo, StorageNodeLicense>()
                .ForMember(d => d.LicenseEvalMode,
                    o => o.MapFrom(s => !s.LicenseInstalled));
            CreateMap<DtoLicenseType, GeneralLicenseType>();

            // AvailableActions is not taken from the model, so the Dto gets it only from
            // elsewhere.
            CreateMap<SystemService, DtoSystemService>()
                .ForMember(d => d.AvailableActions, c => c.Ignore())
                .IgnoreDtoBaseProperties();
      
            CreateMap<DtoAvailableServiceAction, AvailableServiceAction>();
            CreateMap<DtoServiceAvailableAction, ServiceAvailableAction>();
            // Autostart is folded into three states: Unknown and Disabled map to their namesakes,
            // and every other Dto value, including any added later, becomes Enabled.
            CreateMap<DtoSystemService, SystemService>()
                .ForMember(d => d.Autostart,
                    o => o.MapFrom(s => s.Autostart == DtoSystemAutostartState.Unknown
                        ? SystemAutostartStatus.Unknown
                        : s.Autostart == DtoSystemAutostartState.Disabled
                            ? SystemAutostartStatus.Disabled
                            : SystemAutostartStatus.Enabled));
            
            CreateMap<EventCreateParams, DtoEventCreateParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<Packages, DtoVersionData>();
            CreateMap<SourceType, DtoSourceType>();
            CreateMap<SeverityType, DtoSeverityType>();
            CreateMap<EntityType, DtoEntityType>();
            
            // The page container is built through its constructor. Its items are mapped through
            // the EventModel map above, and it also receives the resource id of EventLogsModel and
            // the source's page size, page number and total row count. Name, Collection, Id and
            // ElementsCount are ignored so that by-name mapping does not overwrite what the
            // constructor set.
            CreateMap<DtoCollectionPage<DtoEvent>, CollectionPageContainer<EventModel>>()
                .ConstructUsing((source, context) => new CollectionPageContainer<EventModel>(context?.Mapper?.Map<IEnumerable<EventModel>>(source.Items),
                    ResourceDescriptionProvider.GetResourceId<EventLogsModel>(), source.PageSize, source.PageNumber, source.TotalRowCount))
                .ForMember(d => d.Name, c => c.Ignore())
                .ForMember(d => d.Collection, c => c.Ignore())
                .ForMember(d => d.Id, c => c.Ignore())
                .ForMember(d => d.ElementsCount, c => c.Ignore());

            // UsableCapacityBytes is taken from the Dto's SizeBytes, and Name from VolumeName.
            CreateMap<DtoStorageVolume, StorageVolume>()
                .ForMember(d => d.Name, o => o.MapFrom(s => s.VolumeName))
                .ForMember(d => d.UsableCapacityBytes, o => o.MapFrom(s => s.SizeBytes));

            // The single-pool Dto takes only the first entry of PoolIds. For example, PoolIds of 5
            // and 9 give PoolId 5, and an empty list gives the default value of the id type.
            CreateMap<CreateVolumeParams, DtoCreateVolumeParams>()
                .ForMember(d => d.PoolId, o => o.MapFrom(s => s.PoolIds.FirstOrDefault()))
                .IgnoreDtoBaseProperties();
            CreateMap<CreateVolumesParams, DtoCreateVolumesParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<EditVolumeParams, DtoEditVolumeParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<AssignUserToVolumeParams, DtoAssignUserToVolumeParams>()
                .IgnoreDtoBaseProperties();
            CreateMap<DeleteVolumeParams, DtoDeleteVolumeParams>()
                .IgnoreDtoBaseProperties();
            // VolumeName is not filled from the model, so it stays unset on the Dto.
            CreateMap<VolumeInfoModel, DtoVolumeInfo>()
                .ForMember(d => d.VolumeName, c => c.Ignore())
                .IgnoreDtoBaseProperties();
            CreateMap<GetVolumesInfoModel, DtoGetVolumesInfo>()
                .IgnoreDtoBaseProperties();
            CreateMap<GetVolumeInfoParamModel, DtoGetVolumeInfoParam>();
            CreateMap<DtoVolumesInfo, VolumesInfoModel>();
            CreateMap<DtoVolumeDetails, VolumeDetailsModel>();
            CreateMap<PhysicalDiskIdentity, DtoPhysicalDiskIdentity>();

            CreateMap<FixConnectivityData, DtoFixConnectivityData>();
            CreateMap<HaValidateConfigParams, DtoHaValidateConfigParams>();
            CreateMap<NodeInfo, DtoNodeInfo>();

            CreateMap<EditStorageNodeType, DtoStorageNodeType>();

            // Storage alerts reach the model with the usual Id ignore and
            // IgnoreModelObjectNameProperty.
            CreateMap<DtoStorageAlert, AlertModel>()
                .ForMember(d => d.Id, c => c.Ignore())
                .IgnoreModelObjectNameProperty();
            CreateMap<DtoAlertType, AlertType>();

            // These builders add their maps to this same profile from inside the constructor.
            // Their maps sit alongside the ones above and form one configuration.
            CreateUserManagementMappers();
            CreateFileSharesMappers();
            CreateVTLDevicesMapper();
            CreateApplianceConfigurationMappers();

            // IgnoreDtoBaseProperties applies to the model-to-Dto direction. The reverse direction
            // from ReverseMap maps by names only.
            CreateMap<SpdkSettings, DtoSpdkSettings>()
                .IgnoreDtoBaseProperties()
                .ReverseMap();
            
            // Lock identities travel only from Dto to model, while lock descriptors map in both
            // directions.
            CreateMap<DtoLockIdentity, LockIdentity>();
            CreateMap<DtoLockDescriptor, LockDescriptor>()
                .ReverseMap();
        }
    }
}
