/*
 * Builds the AutoMapper profile that converts between the plugin's REST-facing DTOs and the
 * storage-management, network, licensing, VTL, event-bus and locking types. The constructor does
 * all the registration: it declares most type pairs inline and then calls the helpers for user
 * management, VTL and appliance configuration, so a map exists only if the constructor reaches it.
 * Request parameters mostly flow from plugin DTOs into storage-management types, while status,
 * inventory and alert objects flow back into plugin DTOs. ReverseMap adds the opposite direction
 * for selected pairs. Some pairs need custom handling: renamed members, values projected from
 * collections and types built through constructors.
 */
using System.Linq;
using AutoMapper;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;
using LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.VTL;
using LanroLia.Storage.Management.EventsBus;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.Services.NodesValidation;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Utils.Extensions;
using MiveRel.Service.Client.Common.Types;
using NetworkMapperExtensions = LanroLia.Platform.Plugin.VSAManagement.Mappers.AutoMapperExtensions;
using CacheMode = LanroLia.Storage.Management.Storage.VirtualVolume.CacheMode;
using DtoCacheMode = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoCacheMode;
using DtoGeneralLicenseType = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoGeneralLicenseType;
using DtoNodeSyncJournal = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk.DtoNodeSyncJournal;
using DtoStorageNodesPriority = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageNodesPriority;
using DtoStorageNodeType = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoStorageNodeType;
using SuggestedPoolLayout = LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles.SuggestedPoolLayout;
using SynchronizationState = LanroLia.Storage.Management.Storage.SynchronizationState;
using ValidateNodesResult = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.ValidateNodesResult;
using CompatibleVolumes = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.CompatibleVolumes;
using HaValidateConfigParams = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.HaValidateConfigParams;
using NodeInfo = RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.NodeInfo;

namespace LanroLia.Platform.Plugin.VSAManagement.Mappers {
    public partial class PluginAutoMapperProfile : Profile {

        /// <summary>
        /// Each CreateMap call registers one source-destination pair with the profile. Members are
        /// matched by name unless a ForMember, Ignore or ConstructUsing call says otherwise. Uid is
        /// ignored on many plugin DTOs, so it keeps whatever default the DTO gives it after
        /// mapping.
        /// </summary>
        public PluginAutoMapperProfile() {
            CreateMap<StoragePhysicalDisk, DtoPhysicalDisk>()
                .ForMember(d => d.Uid, c => c.Ignore());

            CreateMap<LanroLia.Storage.Management.DTO.DtoHardwareInfo, DTO.Storage.DtoHardwareInfo>();

            CreateMap<LanroLia.Storage.Management.DTO.DtoStorageNode, DTO.Storage.DtoStorageNode>();

            // ProductName on the node license takes LicenseName, a differently named member that
            // name matching would not find. Uid is left out of mapping.
            CreateMap<DtoStorageNodeLicense, DTO.Storage.DtoNodeLicense>()
                .ForMember(d => d.ProductName, o => o.MapFrom(s => s.LicenseName))
                .ForMember(d => d.Uid, c => c.Ignore());

            CreateMap<LanroLia.Storage.Management.DTO.DtoLicenseFlags, DTO.Storage.DtoLicenseFlags>();

            // The destination is built only through its two-argument constructor, and
            // ForAllMembers(Ignore) stops AutoMapper from writing any member afterwards, so the
            // constructor alone decides the result. The cast of Type converts by numeric value, so
            // the two interface type sets must line up value for value.
            CreateMap<LanroLia.Storage.Management.DTO.DtoSyncInterface, DTO.Storage.DtoSyncInterface>()
                .ConstructUsing(s => new DTO.Storage.DtoSyncInterface((DTO.Storage.DtoSyncInterfaceType)s.Type, s.Ip))
                .ForAllMembers(opt => opt.Ignore());

            // Uses the same constructor-only pattern as the sync interface map. AvailabilityStatus
            // is cast by numeric value, Message is passed as is, and no member is copied after
            // construction.
            CreateMap<LanroLia.Storage.Management.DTO.DtoAvailabilityStatusInfo, DTO.DtoAvailabilityStatusInfo>()
                .ConstructUsing(s =>
                    new DTO.DtoAvailabilityStatusInfo((DTO.DtoAvailabilityStatus)s.AvailabilityStatus, s.Message))
                .ForAllMembers(opt => opt.Ignore());

            CreateMap<DTO.Storage.DtoHaSynchronizationParams, LanroLia.Storage.Management.DTO.DtoHaSynchronizationParams>();

            CreateMap<DTO.Storage.DtoHaSyncPriorityEnum, LanroLia.Storage.Management.DTO.DtoHaSyncPriorityEnum>();

            CreateMap<DTO.Storage.DtoEditHaSyncPriority, LanroLia.Storage.Management.DTO.DtoEditHaSyncPriority>();

            CreateMap<DTO.Storage.DtoAddHaPartnerParams, LanroLia.Storage.Management.DTO.DtoAddHaPartnerParams>();

            CreateMap<DTO.Storage.DtoAddPartnerResultInfo, LanroLia.Storage.Management.DTO.DtoAddPartnerResultInfo>()
                .ReverseMap();

            CreateMap<DtoNvmfVirtualVolumeCreationParams, NvmfVirtualVolumeCreationParams>();

            CreateMap<DtoTargetAddress, TargetAddress>()
                .ReverseMap();

            // VolumeType on HaNvmfVirtualVolumeCreationParams is not taken from the DTO, so it
            // keeps the value the destination starts with unless it is set after mapping.
            CreateMap<DtoHaNvmfVirtualVolumeCreationParams, HaNvmfVirtualVolumeCreationParams>()
                .ForMember(d => d.VolumeType, c => c.Ignore());

            CreateMap<DtoNvmfHaPartnerConfig, NvmfHaPartnerConfig>();

            CreateMap<DtoAddNvmfPartnerParams, AddNvmfPartnerParams>();

            CreateMap<DtoNvmfHaPartnerDeletionParams, NvmfHaPartnerDeletionParams>();

            CreateMap<DtoNvmfHaDeviceIdentity, NvmfHaDeviceIdentity>();

            CreateMap<DtoVirtualVolumeNode, VirtualVolumeNode>();

            CreateMap<DTO.Storage.DtoDeleteHaPartnerParams, LanroLia.Storage.Management.DTO.DtoDeleteHaPartnerParams>();

            CreateMap<DTO.Storage.DtoEditMaintenanceMode, LanroLia.Storage.Management.DTO.DtoEditMaintenanceMode>();

            CreateMap<DTO.Storage.DtoRemoveOrphanedDevice, LanroLia.Storage.Management.DTO.DtoRemoveOrphanedDevice>();

            CreateMap<DtoVirtualVolumeCreateParams, HAVirtualDiskCreationParams>();

            CreateMap<DtoSynchronizationJournalType, SynchronizationJournalType>();

            CreateMap<DtoFailoverStrategyType, FailoverStrategyType>();

            CreateMap<DtoChangeSyncStrategyParams, DtoStorageChangeSyncStrategyParams>();

            // Path and Priority are left unmapped on the storage-side journal, and Path is also
            // left unmapped on the nodes-priority map below, so these values must be supplied
            // outside the mapping.
            CreateMap<DtoNodeSyncJournal, LanroLia.Storage.Management.DTO.DtoNodeSyncJournal>()
                .ForMember(d => d.Path, c => c.Ignore())
                .ForMember(d => d.Priority, c => c.Ignore());

            CreateMap<DtoStorageNodesPriority, LanroLia.Storage.Management.DTO.DtoStorageNodesPriority>()
                .ForMember(d => d.Path, c => c.Ignore());

            CreateMap<DtoHaCommunicationChannel, HaCommunicationChannel>();

            CreateMap<DtoHaCommunicationChannelsConfig, HaCommunicationChannelsConfig>();

            // VirtualDiskId is handed to IgnoreMember, so the iSCSI channel config does not
            // receive it from the partner channels DTO.
            CreateMap<DtoHaPartnerCommunicationChannels, IscsiHaCommunicationChannelsConfig>()
                .IgnoreMember(d => d.VirtualDiskId);

            CreateMap<DtoPartnerHaCommunicationChannelsConfig, PartnerHaCommunicationChannelsConfig>();

            CreateMap<DtoPartnerCommunicationChannels, PartnerCommunicationChannels>();

            CreateMap<DtoNvmfHaDeviceCreationParams, NvmfHaDeviceCreationParams>();

            CreateMap<DtoNvmfHaSetHeartbeatPolicyParams, NvmfHaSetHeartbeatPolicyParams>();

            CreateMap<DtoHaNvmfPartnerCreationConfig, HaNvmfPartnerCreationConfig>();

            CreateMap<DtoPartnerHaChannelConfig, ExtendedHaChannelConfig>();

            CreateMap<DtoCacheMode, CacheMode>();
            CreateMap<DtoStorageNodeType, StorageNodeType>();

            CreateMap<DtoNetworkAdapter, NetworkAdapter>();
            CreateMap<NetworkAdapterStatusDto, NetworkAdapterStatus>();
            CreateMap<DtoCableStateStatus, CableStateStatus>();

            CreateMap<DtoNetworkAdapterIPv4Properties, NetworkAdapterIPv4Properties>();
            CreateMap<DtoNetworkAdapterActionType, NetworkAdapterActionType>();
            CreateMap<DtoNetworkAdapterRoleType, NetworkAdapterRoleType>();
            CreateMap<DTO.Network.DtoNodesNetworkAdapterSettings, LanroLia.Storage.Management.NetworkManagement.NodesNetworkAdapterSettings>();
            CreateMap<DTO.Network.DtoNodeNetworkAdapterSettings, LanroLia.Storage.Management.NetworkManagement.NodeNetworkAdapterSettings>();
            CreateMap<LanroLia.Storage.Management.NetworkManagement.NodeNetwork, DTO.DtoNodeNetwork>();
            // SupportRdma takes RdmaSupport, because the differing names mean name matching alone
            // would leave it unset.
            CreateMap<LanroLia.Storage.Management.NetworkManagement.RDMA.RdmaNodeSupportInfo, DTO.Network.DtoRdmaSupportInfo>()
                .ForMember(d => d.SupportRdma, o => o.MapFrom(s => s.RdmaSupport));

            CreateMap<DtoVirtualVolumeDeleteParams, LanroLia.Storage.Management.Storage.VirtualVolumeDeleteParams>();

            CreateMap<DtoChangeAccessRightsParams, LanroLia.Storage.Management.Storage.VirtualVolume.ChangeAccessRightsParams>();
            CreateMap<DtoAccessRightsAction, AccessRightsAction>();

            // This is a second map for DtoStorageNodesPriority: besides the storage-side priority
            // form above, it can become a PriorityParamsModel<string>. The initializer copies
            // Priority and places NodeId in Model, and ForAllMembers(Ignore) keeps the member pass
            // from touching these values. Example: NodeId "n1" with Priority 2 becomes Model "n1"
            // with Priority 2.
            CreateMap<DtoStorageNodesPriority, PriorityParamsModel<string>>()
                .ConstructUsing(s => new PriorityParamsModel<string> {
                    Priority = s.Priority,
                    Model = s.NodeId
                }).ForAllMembers(opt => opt.Ignore());

            // The pool DTO flattens disk collections into lists: FailedDisks holds the names of
            // the failed disks and FailedDisksId their Ids, while DisksId and HotSpareDisksId take
            // DiskId from each member and hot-spare disk. For two failed disks named "a" and "b",
            // FailedDisks becomes ["a", "b"]. ResiliencyType copies PoolType, and Type is derived
            // from PoolType through StorageTypeByPoolTypeGetter.StorageTypeByPool.
            CreateMap<ApplianceStoragePool, DtoStoragePool>()
                .ForMember(d => d.FailedDisks,
                    o => o.MapFrom(s => s.FailedDisks.Select(x => x.Name).ToList()))
                .ForMember(d => d.FailedDisksId,
                    o => o.MapFrom(s => s.FailedDisks.Select(x => x.Id).ToList()))
                .ForMember(d => d.DisksId, o => o.MapFrom(s => s.Disks.Select(x => x.DiskId).ToList()))
                .ForMember(d => d.HotSpareDisksId,
                    o => o.MapFrom(s => s.HotSpareDisks.Select(x => x.DiskId).ToList()))
                .ForMember(d => d.ResiliencyType, o => o.MapFrom(s => s.PoolType))
                .ForMember(d => d.Type, o => o.MapFrom(s => StorageTypeByPoolTypeGetter.StorageTypeByPool(s.PoolType)))
                .ForMember(d => d.Uid, c => c.Ignore());

            CreateMap<LanroLia.Storage.Management.DTO.DtoPersistStorageDisk, DTO.Storage.DtoPersistStorageDisk>();

            CreateMap<ResyncStatus, DTO.Storage.DtoResyncStatus>();

            CreateMap<SyncInterfaceType, LanroLia.Storage.Management.DTO.DtoSyncInterfaceType>();

            // Two separate CreateMap calls give both directions for the interface type, instead of
            // one map with ReverseMap.
            CreateMap<DtoMiverelInterface, MiverelInterface>();
            CreateMap<MiverelInterface, DtoMiverelInterface>();

            CreateMap<StorageVirtualVolume, DtoVirtualVolume>()
                .ForMember(d => d.Uid, c => c.Ignore());
            CreateMap<SyncJournalMode, DtoSynchronizationJournalType>();
            CreateMap<SessionAndACL, DtoSessionAndACL>();
            CreateMap<SessionProtocol, DtoSessionProtocol>();
            CreateMap<SessionStatus, DtoSessionStatus>();
            CreateMap<SessionAndACLType, DtoSessionAndACLType>();

            CreateMap<VirtualDiskAppliance, DtoVirtualDiskAppliance>()
                .ForMember(d => d.Uid, c => c.Ignore());
            CreateMap<SynchronizationState, DTO.Storage.DtoSynchronizationState>();
            CreateMap<SyncStatus, DtoSyncStatus>();

            CreateMap<PoolAvailableConfiguration, DtoPoolAvailableConfiguration>()
                .ForMember(d => d.Uid, c => c.Ignore());
            CreateMap<PoolAvailableConfigurationAvailability, DtoPoolProfileAvailability>()
                .ForMember(d => d.Uid, c => c.Ignore());
            CreateMap<AvailabilityProfilesInfo, DtoAvailabilityProfilesInfo>()
                .ForMember(d => d.Uid, c => c.Ignore());
            CreateMap<SuggestedPoolLayout, DtoSuggestedPoolLayout>();
            CreateMap<TargetDevicesInfo, DtoTargetDevicesInfo>();
            CreateMap<SuggestedRules, DtoSuggestedRules>();
            CreateMap<AvailablePoolLayout, DtoAvailablePoolLayout>();
            CreateMap<GroupsSettings, DtoGroupsSettings>();
            CreateMap<SpaceSettings, DtoSpaceSettings>();
            CreateMap<ExtendingMethods, DtoExtendingMethods>();

            CreateMap<DtoDeletePoolParams, DeletePoolParams>();
            CreateMap<DtoCreationPoolParams, CreationPoolParams>();
            CreateMap<DtoCreationPoolsParams, CreationPoolsParams>();
            CreateMap<DtoEditingPoolParams, EditingPoolParams>();
            CreateMap<DtoRebuildPoolParams, RebuildPoolParams>();

            CreateMap<DtoFileUpload, LicenseUpload>();
            CreateMap<LicenseActivateResult, DtoActivateLicenseOperationResult>()
                .ForMember(d => d.Uid, c => c.Ignore());
            CreateMap<DetailedResult, DtoDetailedResult>();

            CreateMap<DtoVirtualVolumeEditParams, VirtualVolumeEditParams>();

            // The lambda parameter named s here is the destination. LicenseInstalled is the
            // negation of LicenseNotInstalled, so a source with LicenseNotInstalled true yields
            // LicenseInstalled false, and false yields true.
            CreateMap<DtoStorageNodeLicense, DtoLicenseInfo>()
                .ForMember(s => s.LicenseInstalled, o => o.MapFrom(s => !s.LicenseNotInstalled))
                .ForMember(d => d.Uid, c => c.Ignore());

            CreateMap<DtoLicenseType, DtoGeneralLicenseType>();

            CreateMap<StorageVolume, DtoStorageVolume>()
                .ForMember(d => d.Uid, c => c.Ignore());
            // One DTO feeds two destinations, single-volume creation and an item of a multi-volume
            // request. A member added to DtoCreateVolumeParams is therefore matched by name
            // against both CreateStorageVolumeParams and CreateStorageVolumesItem.
            CreateMap<DtoCreateVolumeParams, CreateStorageVolumeParams>();
            CreateMap<DtoCreateVolumeParams, CreateStorageVolumesItem>();
            CreateMap<DtoCreateVolumesParams, CreateStorageVolumesParams>();
            CreateMap<DtoEditVolumeParams, EditStorageVolumeParams>();
            CreateMap<DtoDeleteVolumeParams, DeleteStorageVolumeParams>();
            CreateMap<DtoVolumeInfo, VolumeInfo>();

            // These helpers only call CreateMap, so their maps exist solely because the
            // constructor invokes them here. Removing a call drops that whole group of maps.
            CreateUserManagementMappers();
            CreateVTLMappers();
            CreateApplianceConfigurationMapper();
            // IgnoreDtoBaseProperties is applied to the forward SpdkSettings map before ReverseMap
            // derives the opposite direction from it.
            CreateMap<LanroLia.Storage.Management.SPDK.SpdkSettings, DTO.Storage.Nvme.DtoSpdkSettings>()
                .IgnoreDtoBaseProperties()
                .ReverseMap();

            // Here and in several pairs below, both types share a short name in different
            // namespaces. The fully qualified name is the plugin DTO, and the short name resolves
            // through the using directives, so changing an import can switch which type is meant.
            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance.DtoFixConnectivityData,
                    DtoFixConnectivityData>()
                .ReverseMap();

            CreateMap<ValidateNodesResult, DtoValidateNodesResult>();
            CreateMap<CompatibleVolumes, DtoCompatibleVolumes>();

            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance.DtoHaValidateConfigParams,
                HaValidateConfigParams>();
            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance.DtoNodeInfo, NodeInfo>();

            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance.DtoApplianceRequestEnum,
                DtoApplianceRequestEnum>().ReverseMap();
            CreateMap<LanroLia.Storage.Management.DTO.DtoAlertType, DTO.Storage.DtoAlertType>().ReverseMap();

            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService.DtoSystemServiceStatus,
                    DtoSystemServiceStatus>()
                .ReverseMap();

            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService.DtoSystemAutostartState,
                    DtoSystemAutostartState>()
                .ReverseMap();

            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService.DtoSystemService, DtoSystemService>();

            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService.DtoServiceAvailableAction,
                DtoServiceAvailableAction>();
            CreateMap<LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService.DtoAvailableServiceAction,
                DtoAvailableServiceAction>();

            CreateMap<DTO.Storage.Appliance.DtoFixConnectivityResult, DtoFixConnectivityResult>()
                .ReverseMap();
            CreateMap<DTO.Storage.Appliance.DtoFixConnectivityInfo, DtoFixConnectivityInfo>()
                .ReverseMap();

            CreateMap<DTO.Storage.Appliance.DtoAddApplianceInfo, DtoAddApplianceInfo>()
                .ReverseMap();

            CreateMap<DTO.Storage.Appliance.DtoAddAppliance, DtoAddAppliance>()
                .ReverseMap();

            CreateMap<DtoApplianceCompability, DTO.Storage.Appliance.DtoApplianceCompability>();

            // Nested static calls replace a fluent chain here. The inner IgnoreMember receives the
            // new credentials map with the Certificate selector, and the outer one receives its
            // result with the SShPublicKey selector, so both members go through IgnoreMember.
            // NetworkMapperExtensions is the alias for AutoMapperExtensions.
            NetworkMapperExtensions.IgnoreMember(
                NetworkMapperExtensions.IgnoreMember(
                    CreateMap<DTO.Storage.Appliance.DtoApplianceCredentials, DtoApplianceCredentials>(),
                    x => x.Certificate),
                x => x.SShPublicKey);

            CreateMap<DTO.Storage.DtoDiskIdentity, LanroLia.Storage.Management.DTO.DtoDiskIdentity>();
            CreateMap<DTO.Storage.DtoWipeDisksParams, LanroLia.Storage.Management.DTO.DtoWipeDisksParams>();
            CreateMap<DTO.Storage.DtoDeleteDisksParams, LanroLia.Storage.Management.DTO.DtoDeleteDisksParams>();
            CreateMap<DTO.Storage.Appliance.DtoDeleteAppliance, DtoDeleteAppliance>()
                .ReverseMap();

            CreateMap<DTO.Storage.Appliance.DtoGetJoinPartnerToken, DtoGetJoinPartnerToken>().ReverseMap();

            CreateMap<DTO.Storage.Appliance.DtoUpdateDataConfig, UpdateDataConfig>();
            CreateMap<DTO.Storage.DtoGetVolumeInfoParam, LanroLia.Storage.Management.DTO.DtoGetVolumeInfoParam>();
            CreateMap<DTO.Storage.DtoGetVolumesInfo, LanroLia.Storage.Management.DTO.DtoGetVolumesInfo>();

            CreateMap<DTO.Storage.Appliance.DtoJoinPartnerToken, DtoJoinPartnerToken>().ReverseMap();

            CreateMap<LanroLia.Storage.Management.DTO.DtoStorageAlert, DTO.Storage.DtoStorageAlert>();
            CreateMap<LanroLia.Storage.Management.DTO.DtoActionableStorageAlert, DTO.Storage.DtoActionableStorageAlert>();
            CreateMap<LanroLia.Storage.Management.DTO.EventResolution, DTO.Storage.EventResolution>();
            CreateMap<LanroLia.Storage.Management.DTO.DtoVolumeDetails, DTO.Storage.DtoVolumeDetails>();
            CreateMap<LanroLia.Storage.Management.DTO.DtoVolumesInfo, DTO.Storage.DtoVolumesInfo>();

            CreateMap<LanroLia.Storage.Management.DistributedLock.LockIdentity, DTO.DistributedLock.DtoLockIdentity>();
            CreateMap<LanroLia.Storage.Management.DistributedLock.LockDescriptor, DTO.DistributedLock.DtoLockDescriptor>().ReverseMap();

            // EventMessage is built through its constructor from EventKey, SourceId and Payload
            // rather than by setting members, and ReverseMap adds the map back to DtoEventMessage.
            CreateMap<DTO.EventBus.DtoEventMessage, EventMessage>()
                .ConstructUsing(s => new EventMessage(s.EventKey, s.SourceId, s.Payload))
                .ReverseMap();
        }

        /// <summary>
        /// Registers the VTL maps and is called once from the constructor. Slot and device outputs
        /// need renamed members, while the tape and device operation parameters map both ways.
        /// </summary>
        private void CreateVTLMappers() {
            // Each slot group changes name: DriveSlots becomes Drive, ImportExportSlots becomes
            // ImportExport, StorageSlots becomes Storage and AvailableSlots becomes Available.
            CreateMap<DtoStorageVTLDeviceSlots, DTO.Storage.VTL.DtoVTLDeviceSlots>()
                .ForMember(d => d.Drive, o => o.MapFrom(s => s.DriveSlots))
                .ForMember(d => d.ImportExport, o => o.MapFrom(s => s.ImportExportSlots))
                .ForMember(d => d.Storage, o => o.MapFrom(s => s.StorageSlots))
                .ForMember(d => d.Available, o => o.MapFrom(s => s.AvailableSlots));
            CreateMap<DtoStorageVTLTape, DTO.Storage.VTL.DtoVTLTape>();
            // TargetName takes the device's IQN, and Uid is handed to IgnoreMember.
            CreateMap<DtoStorageVTLDevice, DTO.Storage.VTL.DtoVTLDevice>()
                .ForMember(d => d.TargetName, o => o.MapFrom(s => s.IQN))
                .IgnoreMember(x => x.Uid);

            // Every parameter pair from here on uses ReverseMap, so each converts in either
            // direction. Several storage-side names differ from the plugin names only by a Storage
            // prefix, which name matching does not need since only members are matched.
            CreateMap<DTO.Storage.VTL.DtoWriteProtectTapeParams, DtoStorageWriteProtectTapeParams>()
                .ReverseMap();
            CreateMap<DTO.Storage.VTL.DtoCreateVTLDeviceParams, DtoCreateVTLDeviceParams>()
                .ReverseMap();
            CreateMap<DTO.Storage.VTL.DtoDeleteVTLDeviceParams, DtoDeleteVTLDeviceParams>()
                .ReverseMap();
            CreateMap<DTO.Storage.VTL.DtoCreateVTLTapeParams, DtoCreateVTLTapeParams>()
                .ReverseMap();
            CreateMap<DTO.Storage.VTL.DtoMoveVTLTapeParams, DtoStorageMoveVTLTapeParams>()
                .ReverseMap();
            CreateMap<DTO.Storage.VTL.DtoAddVTLTapeParams, DtoAddVTLTapeParams>()
                .ReverseMap();
            CreateMap<DTO.Storage.VTL.DtoDeleteVtlTapesParams, DtoStorageDeleteVtlTapesParams>()
                .ReverseMap();
        }
    }
}
