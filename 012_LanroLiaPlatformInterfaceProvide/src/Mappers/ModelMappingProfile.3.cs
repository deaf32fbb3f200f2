/*
 * Registers AutoMapper type maps that convert between the platform's Dto types and the REST and
 * widget models, with both directions configured for some pairs. The constructor calls a series of
 * Configure methods. Each one only records CreateMap rules on this profile, and AutoMapper
 * compiles those rules when a mapper configuration is built from the profile. A member set to
 * Ignore keeps its default value on the destination and still passes configuration validation. A
 * ConvertUsing map skips member-by-member mapping, so only the properties set in its lambda
 * receive values, and some maps pass the whole source object to one member so that the map
 * registered for that member's type does the work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.DTO.Pagination.Request;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Authentication.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Authentication.Models.Params;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Storage.Pool;
using LanroLia.Platform.InterfaceProvider.Widgets.Models;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Snapshots;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Pool;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;
using RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Network;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Mappers
{
    /// <summary>
    /// The model mapping profile.
    /// </summary>
    public partial class ModelMappingProfile : Profile
    {
        #region constructors and destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelMappingProfile"/> class.
        /// </summary>
        public ModelMappingProfile()
        {
            // Each call below only adds map definitions. Nothing is mapped until a mapper built
            // from this profile is used, and only then are the rules turned into mapping plans.
            ConfigureBasicProfile();

            ConfigureDtoSaveZipLogsMapping();
            ConfigureDtoLogSettingsMapping();
            ConfigurePerformanceMapping();
            ConfigureHostSetingsMapping();
            ConfigureEventsMapping();
            ConfigurePerformanceDataQueryMapping();

            ConfigureDashboadWidgetsMappings();
            
            ConfigurePhysicalDiskMapping();
            ConfigureStorageNodeMapping();

            ConfigureNetworkAdapterMapping();
            ConfigureHostNetworkSetingsMapping();

            ConfigureDtoApplianceCredentialsMapping();
            ConfigureDtoAddApplianceMapping();
            ConfigureDtoGetJoinPartnerTokenMapping();
            ConfigureDtoAddPartnerResultInfoMapping();

            ConfigureStoragePoolMapping();
            ConfigureVirtualVolumeMapping();

            ConfigureVirtualDiskApplianceMapping();
            ConfigureLicenseMapping();

            ConfigurePoolProfileMapping();

            ConfigureVTLMapping();

            ConfigureUserManagementMapping();

            ConfigureGenericDtoMapping();
            ConfigureFinalStateMapping();
            ConfigureFileSharesMapping();
        }
    

        /// <summary>
        /// Log-archive parameters are copied into the REST model by matching property names.
        /// </summary>
        private void ConfigureDtoSaveZipLogsMapping()
        {
            // Id is ignored, so the REST model's Id stays at its default instead of being matched
            // to a source member.
            CreateMap<DtoSaveZipLogs, SaveZipLogsModel>()
                .DoNotCheckDataMemberAttributes() // Integer and string types is not marked by DataMember attribute
                .ForMember(m => m.Id, opt => opt.Ignore());
        }
        
        private void ConfigureDtoLogSettingsMapping()
        {
            // Same pattern as the zip-logs map: Id is left at its default and all other members
            // match by name.
            CreateMap<DtoLogSettings, LogSettingsModel>()
                .DoNotCheckDataMemberAttributes() // Integer and string types is not marked by DataMember attribute
                .ForMember(m => m.Id, opt => opt.Ignore());
        }

        private void ConfigurePerformanceMapping()
        {
            // Node performance is copied by name, and Id on the destination is left unset.
            CreateMap<DtoNodePerformance, NodePerformance>()
                .ForMember(m => m.Id, opt => opt.Ignore());
        }
        private void ConfigureHostSetingsMapping()
        {
            // Hypervisor and Id are ignored, so a mapped ServiceHostSettingsModel carries neither
            // value. Every other member must match a source member by name.
            CreateMap<DtoServiceHostSettings, ServiceHostSettingsModel>()
                .DoNotCheckDataMemberAttributes() // Data member are already checked by DtoClassMapping
                .ForMember(m => m.Hypervisor, opt => opt.Ignore())
                .ForMember(m => m.Id, opt => opt.Ignore());
        }
        private void ConfigureEventsMapping()
        {
            // Events map by name except Id, which keeps the destination default.
            CreateMap<DtoEvent, EventModel>()
                .ForMember(o => o.Id, opt => opt.Ignore());
        }

        /// <summary>
        ///     Configures the properties.
        /// </summary>
        private void ConfigurePerformanceDataQueryMapping()
        {
            // DataPointsCount is ignored, so it keeps its default in every query built here and
            // must be set after mapping if it is needed.
            CreateMap<DtoPerformanceDataQuery, PerformanceDataQuery>()
                .ForMember(m => m.DataPointsCount, opt => opt.Ignore());
        }

        private void ConfigureDashboadWidgetsMappings()
        {
            // Widget Id is ignored, so a mapped Widget never takes an Id from the Dto.
            CreateMap<DtoWidget, Widget>()
                .ForMember(p => p.Id, o => o.Ignore());

            // Widget state enums are translated value by value instead of by name or number,
            // because the REST enum members carry an Enum suffix.
            CreateMap<EWidgetState, StateEnum>()
                .ConvertUsing((value, _) =>
                {
                    switch (value)
                    {
                        case EWidgetState.Enabled:
                            return StateEnum.EnabledEnum;
                        case EWidgetState.Disabled:
                            return StateEnum.DisabledEnum;
                        default:
                            // Any EWidgetState value other than Enabled or Disabled, such as an
                            // integer cast to the enum, stops the mapping with
                            // ArgumentOutOfRangeException.
                            throw new ArgumentOutOfRangeException(nameof(value), value,
                                $"Unknown enum value of the type: '{typeof(EWidgetState)}'.");
                    }
                });
        }

        /// <summary>
        ///     Configures the physical disk mapping.
        /// </summary>
        private void ConfigurePhysicalDiskMapping()
        {
            // Id and Name are mapped explicitly from the same-named source members. The rest of
            // PhysicalDisk follows name matching.
            CreateMap<DtoPhysicalDisk, PhysicalDisk>()
                .ForMember(o => o.Id, o => o.MapFrom(s => s.Id))
                .ForMember(o => o.Name, o => o.MapFrom(s => s.Name));
        }

        /// <summary>
        ///     Configures the network adapter mapping.
        /// </summary>
        private void ConfigureNetworkAdapterMapping()
        {
            // REST adapter to Dto direction. ConfiguredVlansIds is never filled from the source.
            CreateMap<NetworkAdapter, DtoNetworkAdapter>()
                .ForMember(o => o.ConfiguredVlansIds, opt => opt.Ignore())
                .ForMember(s => s.NetworkDescription, p => p.MapFrom(p => p.NetworkDescription));
            // IPv4 properties from REST map to the Dto purely by matching names.
            CreateMap<NetworkAdapterIPv4Properties, DtoNetworkAdapterIPv4Properties>();
            
        }

        /// <summary>
        ///     Configures the host network settings mapping.
        /// </summary>
        private void ConfigureHostNetworkSetingsMapping()
        {
            // Settings receives the whole DtoNetworkAdapter, so a registered map from
            // DtoNetworkAdapter to the Settings member's type builds it. NetworkStandard,
            // SupportedInterfaces and AdapterType stay at their defaults.
            CreateMap<DtoNetworkAdapter, NetworkAdapter>()
                .ForMember(o => o.Settings, opt => opt.MapFrom(p => p))
                .ForMember(o => o.NetworkStandard, p => p.Ignore())
                .ForMember(p => p.SupportedInterfaces, p => p.Ignore())
                .ForMember(p => p.AdapterType, p => p.Ignore());

            // IpProtocol is always set to the literal "IPv4", whatever the source holds.
            // AdapterDescription is taken from the source's AdapterGuid.
            CreateMap<DtoNetworkAdapterIPv4Properties, NetworkAdapterIPv4Properties>()
                .ForMember(p => p.IpProtocol, p => p.MapFrom(p => "IPv4"))
                .ForMember(p => p.AdapterDescription, p => p.MapFrom(p => p.AdapterGuid));

            // Builds host network settings from one Dto adapter. Most fields come from the
            // source's Configured* members, and the LACP fallback and SyncInterfaces fields are
            // left at their defaults.
            CreateMap<DtoNetworkAdapter, HostNetworkSettingsModel > ()
                .ForMember(s => s.ConfigureLacp, p => p.MapFrom(p => p.IsBond.HasValue? p.IsBond.Value : false))
                .ForMember(s => s.NetworkAdapterNames, p => p.MapFrom(p => p.HostNetworkInterfaces))
                .ForMember(s => s.VirtualAdapterNames, p => p.MapFrom(p => p.HostVirtNetworkInterfaces))
                .ForMember(s => s.IpAddress, p => p.MapFrom(p => p.ConfiguredIPAddress))
                .ForMember(s => s.DisableLacpFallback, p => p.Ignore())
                .ForMember(s => s.LacpFallbackTimeout, p => p.Ignore())
                .ForMember(s => s.SubnetMask, p => p.MapFrom(p => p.ConfiguredSubnetMask))
                .ForMember(s => s.Gateway, p => p.MapFrom(p => p.ConfiguredGateway))
                .ForMember(s => s.Dns, p => p.MapFrom(p => p.ConfiguredDNS))
                .ForMember(s => s.Vlans, p => p.MapFrom(p => p.ConfiguredVlans))
                .ForMember(s => s.Description, p => p.MapFrom(p => p.AdapterDescription))
                .ForMember(s => s.SyncInterfaces, p => p.Ignore());
        }

        /// <summary>
        /// Map Dto appliance credentials to REST credentials
        /// </summary>
        private void ConfigureDtoApplianceCredentialsMapping()
        {
            // Flattens the two nested credential objects into four fields. User and Password come
            // from UserCredentials, and OtherUser and OtherPassword come from
            // OtherUserCredentials.
            CreateMap<ApplianceCredentials, DtoApplianceCredentials>()
                .ForMember(o => o.User, opt => opt.MapFrom(o => o.UserCredentials.UserName))
                .ForMember(o => o.Password, opt => opt.MapFrom(o => o.UserCredentials.Password))
                .ForMember(o => o.OtherUser, opt => opt.MapFrom(o => o.OtherUserCredentials.UserName))
                .ForMember(o => o.OtherPassword, opt => opt.MapFrom(o => o.OtherUserCredentials.Password));
        }

        /// <summary>
        /// Map Dto AddAppliance params to REST AddAppliance params
        /// </summary>
        private void ConfigureDtoAddApplianceMapping()
        {
            // Credentials receives the whole DtoAddAppliance, so the credentials object is
            // produced by the map for the Credentials member's type from that source.
            CreateMap<DtoAddAppliance, AddAppliance>()
                .ForMember(o => o.Credentials, opt => opt.MapFrom(s => s))
                .ForMember(o => o.PartnershipGroupName, opt => opt.MapFrom(s => s.PartnershipGroupName))
                .ForMember(o => o.Force, opt => opt.MapFrom(s => s.Force));

            // Reverse direction: UserCredentials and OtherUserCredentials are both built from the
            // same Credentials value. ApplianceTokens stays at its default.
            CreateMap<AddAppliance, DtoAddAppliance>()
                .DoNotCheckDataMemberAttributes()
                .ForMember(o => o.UserCredentials, opt => opt.MapFrom(s => s.Credentials))
                .ForMember(o => o.OtherUserCredentials, opt => opt.MapFrom(s => s.Credentials))
                .ForMember(o => o.ApplianceTokens, opt => opt.Ignore());
        }

        /// <summary>
        /// Map Dto GetJoinPartnerToken params to REST GetJoinPartnerToken params
        /// </summary>
        private void ConfigureDtoGetJoinPartnerTokenMapping()
        {
            // NewUserCredentials and ExistingUserCredentials are both built from the single
            // Credentials value of the request.
            CreateMap<GetJoinPartnerToken, DtoGetJoinPartnerToken>()
                .ForMember(o => o.NewUserCredentials, opt => opt.MapFrom(s => s.Credentials))
                .ForMember(o => o.ExistingUserCredentials, opt => opt.MapFrom(s => s.Credentials));
        }

        private void ConfigureDtoAddPartnerResultInfoMapping()
        {
            // PartnerId is copied explicitly, and the other members match by name.
            CreateMap<DtoAddPartnerResultInfo, AddPartnerResultInfo>()
                .ForMember(s => s.PartnerId, opt => opt.MapFrom(s => s.PartnerId));
        }

        /// <summary>
        ///     Configures the storage node mapping.
        /// </summary>
        private void ConfigureStorageNodeMapping()
        {
            // Several status members are ignored and keep their defaults. HostBaseboardModel comes
            // from BaseBoardPartNumber.
            CreateMap<DtoStorageNode, StorageNode>()
                .ForMember(o => o.Id, o => o.MapFrom(s => s.Id))
                .ForMember(o => o.IsVirtual, o => o.Ignore())
                .ForMember(o => o.IsJoined, o => o.Ignore())
                .ForMember(o => o.GuestVirtualDiskStatus, o => o.Ignore())
                .ForMember(s => s.HostBaseboardModel, p => p.MapFrom(p => p.BaseBoardPartNumber))
                .ForMember(o => o.DiscoveredApplianceStatus, p => p.Ignore())
                .ForMember(s => s.IsClusterCandidate, p => p.Ignore())
                .ForMember(o => o.HypervisorNodeStatus, opt => opt.MapFrom(s => s.AvailabilityStatusInfo))
                .ForMember(o => o.HypervisorPresence, opt => opt.MapFrom(s => s.AvailabilityStatusInfo.StatusReason))
                .ForMember(o => o.GuestSoftwareSetupInfo, opt => opt.MapFrom(s => s.AvailabilityStatusInfo.NodeSetupInfo))
                .ForMember(o => o.NetworkAdapters, opt => opt.MapFrom(s => s));

            // ItemId becomes null when the source ItemId is null and otherwise takes its Id.
            // ItemClass is left unset.
            CreateMap<DtoAvailabilityStatusInfo, StatusInfo>()
                .ForMember(o => o.ItemId, opt => opt.MapFrom(p => p.ItemId != null? p.ItemId.Id: null))
                .ForMember(o => o.ItemClass, opt => opt.Ignore());
        }

        /// <summary>
        /// Maps configured storage licensing context
        /// </summary>
        private void ConfigureLicenseMapping()
        {
            // IsCommonCluster becomes IsHypervisorNodeManager and IsH3Cluster becomes
            // IsApplianceNodeManager. ItemState is Active when HasSDSLicensing is true and Idle
            // when it is false.
            CreateMap<DtoNodeLicense, StorageNodeLicense>()
                .ForMember(o => o.IsHypervisorNodeManager, opt => opt.MapFrom(s => s.IsCommonCluster))
                .ForMember(o => o.IsApplianceNodeManager, opt => opt.MapFrom(s => s.IsH3Cluster))
                .ForMember(o => o.ItemState, opt => opt.MapFrom(s => s.HasSDSLicensing? ItemState.Active: ItemState.Idle))
                .ForMember(o => o.LicenseType, opt => opt.MapFrom(s => s.SDSLicenseSKU))
                .ForMember(o => o.HypervisorNodePresence, opt => opt.Ignore());
        }


        private void ConfigureSyncInterfaceMapping()
        {
            // The converter builds a new DtoSyncInterface holding only Ip and Netmask. Any other
            // destination property keeps its default.
            CreateMap<SyncInterface, DtoSyncInterface>()
                .ConvertUsing((source, ctx) => new DtoSyncInterface()
                {
                    Ip = source.Ip,
                    Netmask = source.Netmask
                });
        }

        private void ConfigureStoragePoolMapping()
        {
            // MasterNodesIds is copied to MasterIds, while AdminState and Master stay at their
            // defaults.
            CreateMap<DtoStoragePool, StoragePool>().DoNotCheckDataMemberAttributes()
                .ForMember(m => m.MasterIds, opt => opt.MapFrom((source, _) => source.MasterNodesIds))
                .ForMember(m => m.AdminState, opt => opt.Ignore())
                .ForMember(m => m.Master, opt => opt.Ignore());
        }

        private void ConfigureVirtualVolumeMapping()
        {
            // Authentication, STigtData and Polices members on VirtualVolume are never filled by
            // this map.
            CreateMap<DtoVirtualVolume, VirtualVolume>().DoNotCheckDataMemberAttributes()
                .ForMember(m => m.FirstLevelAuthentication, opt => opt.Ignore())
                .ForMember(m => m.STigtData, opt => opt.Ignore())
                .ForMember(m => m.Polices, opt => opt.Ignore());
        }

        private void ConfigureVirtualDiskApplianceMapping()
        {
            // Dto to REST model. DedupEnabled becomes IsDedupOn, StorageEfficiency is reduced to
            // its Ratio, and PoolId is reduced to the Id inside it.
            CreateMap<DtoVirtualDiskAppliance, VirtualDiskApplianceModel>()
                .ForMember(o => o.IsDedupOn, _ => _.MapFrom(source => source.DedupEnabled))
                .ForMember(o => o.ProvisionedOn, opt => opt.Ignore())
                .ForMember(s => s.StorageEfficiency, _ => _.MapFrom(source => source.StorageEfficiency.Ratio))
                .ForMember(s => s.Status, _ => _.MapFrom(source => source.Status.GetStatus()))
                .ForMember(source => source.PoolId, _ => _.MapFrom(virtDisk => virtDisk.PoolId.Id))
                .ForMember(o => o.PoolType, opt => opt.MapFrom((source, _, _, _)
                    => source.PoolType == Common.Storage.Pool.EPoolType.Auxiliary ? PoolType.Nas : PoolType.San));

            // REST model to Dto, the reverse of the map above. The ratio is wrapped back into a
            // PoolProfile, and IsDedupOn becomes DedupEnabled.
            CreateMap<VirtualDiskApplianceModel, DtoVirtualDiskAppliance>()
                .ForMember(o => o.ProtectionInterval, opt => opt.MapFrom(source => (int)source.ThinProvisioningInfo.ProtectionInterval.TotalMinutes))
                .ForMember(o => o.StorageEfficiency, opt => opt.MapFrom((source, _, _, _) => BuildStorageEfficiency(source)))
                .ForMember(o => o.DedupEnabled, opt => opt.MapFrom(o => o.IsDedupOn));
        }

        /// <summary>
        /// Rebuilds the Dto's efficiency object from the flat ratio on the REST model.
        /// </summary>
        private static PoolProfile BuildStorageEfficiency(VirtualDiskApplianceModel source)
        {
            // Only Ratio is set. A ratio of 2.5 gives PoolProfile { Ratio = 2.5 }, and the other
            // PoolProfile members keep their defaults.
            return new PoolProfile
            {
                Ratio = source.StorageEfficiency
            };
        }

        private void ConfigurePoolProfileMapping()
        {
            // The ratio is copied explicitly and the remaining PoolProfile members match by name.
            CreateMap<DtoPoolAvailableConfiguration, PoolProfile>()
                .ForMember(m => m.Ratio, opt => opt.MapFrom(source => source.Ratio));
            // Availability maps purely by matching names.
            CreateMap<DtoPoolProfileAvailability, PoolProfileAvailability>();
            // DevicesInfo is mapped through the DtoTargetDevicesInfo map defined next.
            CreateMap<DtoSuggestedPoolLayout, SuggestedPoolLayout>()
                .ForMember(m => m.DevicesInfo, opt => opt.MapFrom(source => source.DevicesInfo));
            // Each inner disk-group sequence is turned into an array, and the groups are collected
            // into a list. For example, groups {a,b} and {c} become a list holding [a,b] and [c].
            CreateMap<DtoTargetDevicesInfo, TargetDevicesInfo>()
                .ForMember(m => m.TargetDiskGroups,
                    opt => opt.MapFrom((source, _) => source.TargetDiskGroups.Select(p => p.ToArray()).ToList()));
        }

        private void ConfigureDtoActivateLicenseOperationResultMapping()
        {
            // License activation results map purely by matching names.
            CreateMap<DtoActivateLicenseOperationResult, ActivateLicenseOperationResultModel>();
        }


        /// <summary>
        ///     Configures the time configuration mapping.
        /// </summary>
        private void ConfigureTimeConfigurationMapping()
        {
            // Only ServersList is set, from NtpServers, so no other DtoTimeZoneSettings member
            // receives a value.
            CreateMap<HostTimeZoneConfig, DtoTimeZoneSettings>().ConvertUsing((h, ctx) => new DtoTimeZoneSettings
            {
                ServersList = h.NtpServers
            });

            // The reverse direction has no converter and relies on name matching.
            CreateMap<DtoTimeZoneSettings, HostTimeZoneConfig>();
        }

        /// <summary>
        ///     Configures the zero day wizard and power action mappings.
        /// </summary>
        private void ConfigureZeroDayWizardAndPowerActionMapping()
        {
            // Wizard parameters map by matching names.
            CreateMap<ZeroDayWizardParams, DtoZeroDayWizardParams>();
            
            // Collapses the host power action to two outcomes. Nothing becomes None, and every
            // other value becomes ProcessesHandlingCommand.
            CreateMap<HostPowerActionType, DtoPowerAction>().ConvertUsing((value, _) =>
            {
                switch (value)
                {
                    case HostPowerActionType.Nothing:
                        return DtoPowerAction.None;
                    default:
                        return DtoPowerAction.ProcessesHandlingCommand;
                }
            });
        }

        /// <summary>
        ///     Configures the command progress mapping.
        /// </summary>
        private void ConfigureOperationProgressMapping()
        {
            // Command progress maps purely by name.
            CreateMap<DtoCommandProgress, TaskProgress>();
        }

        /// <summary>
        ///     Configures the estimate remaining time mapping.
        /// </summary>
        private void ConfigureEstimateRemainingTimeMapping()
        {
            // AfterMap runs after the members are copied, so Duration and PercentComplete on the
            // destination already hold the source values when the estimate is computed.
            CreateMap<DtoOperationProgress, EstimatedTaskProgress>().AfterMap(
                (_, p) =>
                {
                    // Both bounds are exclusive. At 0 the estimate would divide by zero, and at
                    // 100 or more nothing remains to estimate.
                    if ((p.PercentComplete < 100) && (p.PercentComplete > 0))
                    {
                        // Duration is multiplied by the number of times the elapsed share
                        // fits into 100%, and one Duration is then subtracted. At 25% after 10
                        // minutes, 100/25 = 4, so 40 − 10 = 30 minutes remain. At 30%, 100/30 =
                        // 3.33, giving 33.3 − 10 = 23.3 minutes.
                        p.EstimatedTimeRemaining = p.Duration * (100.0 / p.PercentComplete) - p.Duration;
                    }
                    else
                    {
                        // A span of -1 tick marks the estimate as unknown for 0, negative, or
                        // 100-and-above percentages.
                        p.EstimatedTimeRemaining = new TimeSpan(-1);
                    }
                });
        }

        /// <summary>
        ///     Configures the license info mapping.
        /// </summary>
        private void ConfigureLicenseInfoMapping()
        {
            // Same license rules as the DtoNodeLicense map, applied to DtoLicenseInfo. For
            // example, HasSDSLicensing = false gives ItemState.Idle.
            CreateMap<DtoLicenseInfo, StorageNodeLicense>().DoNotCheckDataMemberAttributes()
                .ForMember(o => o.IsHypervisorNodeManager, y => y.MapFrom(s => s.IsCommonCluster))
                .ForMember(o => o.IsApplianceNodeManager, y => y.MapFrom(s => s.IsH3Cluster))
                .ForMember(o => o.ItemState, y => y.MapFrom(s => s.HasSDSLicensing ? ItemState.Active : ItemState.Idle))
                .ForMember(o => o.LicenseType, y => y.MapFrom(s => s.SDSLicenseSKU))
                .ForMember(o => o.HypervisorNodePresence, y => y.Ignore());
        }
        /// <summary>
        /// Configures the system service mapping.
        /// </summary>
        private void ConfigureServiceMapping()
        {
            // Service actions map by matching names.
            CreateMap<DtoAvailableServiceAction, ServiceActionType>().DoNotCheckDataMemberAttributes();
            
            // The nested SystemAutostartStatus is lifted into the Dto's AutostartStatus.
            CreateMap<SystemService, DtoSystemService>()
                .ForMember(m => m.AutostartStatus, opt => opt.MapFrom(source => source.AutostartStatus.SystemAutostartStatus));
            // The reverse direction passes AutostartStatus whole, so the map for its member type
            // converts it back.
            CreateMap<DtoSystemService, SystemService>()
                .ForMember(m => m.AutostartStatus, opt => opt.MapFrom(source => source.AutostartStatus));
        }
        private void ConfigureEventsModelMapping()
        {
            // The generic page containers map member by member, which includes mapping their items
            // through the event model map.
            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.CollectionPageContainer<RENVITEC.InterfaceProvider.Rest.Api.Models.EventModel>, Common.Data.Model.Restful.WebPageContainer<Common.Data.Model.Events.Event>>();
            // The converter copies Count, Page, PageSize and HasNextPage unchanged. Items are
            // mapped through context.Mapper, so a map from DtoEvent to the REST EventModel must be
            // registered when this runs.
            CreateMap<DtoCollectionPage<DtoEvent>, RENVITEC.InterfaceProvider.Rest.Api.Models.CollectionPageContainer<RENVITEC.InterfaceProvider.Rest.Api.Models.EventModel>>()
                .ConvertUsing((s, context) => new RENVITEC.InterfaceProvider.Rest.Api.Models.CollectionPageContainer<RENVITEC.InterfaceProvider.Rest.Api.Models.EventModel>
                {
                    Count = s.Count,
                    Page = s.Page,
                    PageSize = s.PageSize,
                    Items = context.Mapper.Map<IEnumerable<RENVITEC.InterfaceProvider.Rest.Api.Models.EventModel>>(s.Items),
                    HasNextPage = s.HasNextPage
                });
            // MemberList.None skips configuration validation of unmapped members for the page
            // query map.
            CreateMap<PageQuery, DtoPageQuery>(MemberList.None);
        }

        private void ConfigureVolumeMapping()
        {
            // PoolId is reduced to the Id inside the source PoolId.
            CreateMap<DtoStorageVolume, StorageVolume>().DoNotCheckDataMemberAttributes()
                .ForMember(m => m.PoolId, opt => opt.MapFrom(source => source.PoolId.Id));
        }

        /// <summary>
        ///     Configures the volume view model mapping.
        /// </summary>
        private void ConfigureVolumeInfoMapping()
        {
            // Volume info maps by matching names.
            CreateMap<VolumeInfoModel, DtoVolumeInfo>().DoNotCheckDataMemberAttributes();
        }


        /// <summary>
        ///     Configures the storage alert mapping.
        /// </summary>
        private void ConfigureStorageAlertMapping()
        {
            // The node and pool id wrappers are projected to their Id values. An empty source
            // collection gives an empty id sequence.
            CreateMap<DtoStorageAlert, AlertModel>().DoNotCheckDataMemberAttributes()
                .ForMember(s => s.HostIds, opt => opt.MapFrom(s => s.StorageNodeIds.Select(p => p.Id)))
                .ForMember(s => s.PoolIds, opt => opt.MapFrom(s => s.StoragePoolsIds.Select(p => p.Id)));
        }

        /// <summary>
        /// Configures the delete vTL device params mapping.
        /// </summary>
        private void ConfigureDeleteVTLDeviceParamsMapping()
        {
            CreateMap<DeleteVTLDeviceParams, DtoDeleteVTLDeviceParams>()
                .ConvertUsing(source => new DtoDeleteVTLDeviceParams { LibraryName = source.LibraryName });
        }

        private void ConfigureWriteProtectTapeParamsMapping()
        {
            // Write-protect info and params map by matching names.
            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.VTL.WriteProtectTapeInfo, RENVITEC.InterfaceProvider.Rest.Api.Models.VTL.WriteProtectTapeParams>();
        }

        private void ConfigureMoveVTLTapeInfoToVTLTapeParamsMapping()
        {
            // DestinationParameters receives the source object itself, cast to
            // VTLTapesMoveParamsModel, so that cast has to succeed for each MoveVTLTapeInfo
            // mapped.
            CreateMap<RENVITEC.InterfaceProvider.Rest.Api.Models.VTL.MoveVTLTapeInfo, RENVITEC.InterfaceProvider.Rest.Api.Models.VTL.MoveVTLTapeParams>()
                .ForMember(o => o.DestinationParameters, opt => opt.MapFrom(m => (VTLTapesMoveParamsModel)m));
        }

        /// <summary>
        /// Configures mapping between REST (VSA.InterfaceProvider.Rest.Api.Models) user context models and
        /// DTO (LanroLia.Platform.Plugin.VSAManagement.DTO) user context models
        /// </summary>
        private void ConfigureUserMapping()
        {
            // LogonInteractively on the REST context controls CreateInteractiveUser on the Dto.
            CreateMap<UserCreationContext, DtoUserCreationContext>()
                .ForMember(
                    u => u.CreateInteractiveUser,
                    option => option.MapFrom(src => src.LogonInteractively));
            // UserId is copied explicitly, and the rest matches by name.
            CreateMap<DtoUserAccessData, UserAccessData>()
                .ForMember(
                    u => u.UserId,
                    option => option.MapFrom(src => src.UserId));
            // For both edit contexts, LogonInteractively becomes EditInteractiveUser.
            CreateMap<UserEditContext, DtoUserEditContext>()
                .ForMember(
                    u => u.EditInteractiveUser,
                    option => option.MapFrom(src => src.LogonInteractively));
            CreateMap<PrivilegedUserEditContext, DtoPrivilegedUserEditContext>()
                .ForMember(
                    u => u.EditInteractiveUser,
                    option => option.MapFrom(src => src.LogonInteractively));
        }

        /// <summary>
        /// Configures dto to model object mapping
        /// </summary>
        private void ConfigureDtoMapping()
        {
            // A plain DtoBase has no message, so Message is ignored and stays at its default.
            CreateMap<DtoBase, ShortModelObject>()
                .ForMember(o => o.Message, opt => opt.Ignore());
            // DtoModelObject carries a message, and it is copied to Message.
            CreateMap<DtoModelObject, ShortModelObject>()
                .ForMember(o => o.Message, opt => opt.MapFrom(src => src.Message));
        }
        
        
        /// <summary>
        /// Configures the final state mapping.
        /// </summary>
        private void ConfigureFinalStateMapping()
        {
            // Only the int-typed final state is covered, and its ResultData becomes Data on
            // CodeResult.
            CreateMap<DtoFinalState<int>, CodeResult>()
                .ForMember(o => o.Data, opt => opt.MapFrom(s => s.ResultData));
        }

        private void ConfigureUserManagementMapping()
        {
            // SMB user info maps by matching names.
            CreateMap<DtoUserInfoSMB, UserInfoSMB>().DoNotCheckDataMemberAttributes();
        }

        private void ConfigureFileSharesMapping()
        {
            // Every file-share type below maps by matching property names, with no member rules.
            CreateMap<DtoFileShareReservationInfo, FileShareReservationInfo>().DoNotCheckDataMemberAttributes();
            
            CreateMap<DtoFileShareInfo, FileShareInfo>().DoNotCheckDataMemberAttributes();

            CreateMap<DtoFileShareInfoSMB, FileShareInfoSMB>()
                .DoNotCheckDataMemberAttributes();
            CreateMap<DtoFileShareInfoNFS, FileShareInfoNFS>().DoNotCheckDataMemberAttributes();
        }

        #endregion
    }
}
