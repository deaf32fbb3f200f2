/*
 * Declares the internal contract of the VSA management front controller: one interface covering
 * storage pools and physical disks, iSCSI and NVMe-oF virtual volumes, HA partners and
 * synchronization, SPDK settings, licensing, nodes and networking, users, groups and roles, SMB
 * and NFS file shares, VTL devices, configuration import, tasks, events and vCenter plugin
 * integration. Most members take an ICommandContext next to their parameter DTO, while calls such
 * as GetSpdkSettingsAsync, GetWidgets, CancelTask, CreateEvent and RegisterUser take none. The
 * alias block binds the bare name Task to System.Threading.Tasks.Task and pins each DTO name to
 * one namespace, mostly LanroLia.Storage.Management.DTO. DtoAddHaPartnerParams, DtoSystemService
 * and DtoNodeNetwork instead resolve into VSAManagement namespaces.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.DTO.Events;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;
using LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Network.Ha;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.ServiceHost;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL;
using LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Version;
using LanroLia.Platform.Plugin.VSAManagement.DTO.VCenterPlugin;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Models;
using UserManagement.DTO;
using Task = System.Threading.Tasks.Task;
using DtoHaSynchronizationParams = LanroLia.Storage.Management.DTO.DtoHaSynchronizationParams;
using DtoEditHaSyncPriority = LanroLia.Storage.Management.DTO.DtoEditHaSyncPriority;
using DtoEditMaintenanceMode = LanroLia.Storage.Management.DTO.DtoEditMaintenanceMode;
using DtoAddHaPartnerParams = LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.DtoAddHaPartnerParams;
using DtoAddPartnerResultInfo = LanroLia.Storage.Management.DTO.DtoAddPartnerResultInfo;
using DtoDeleteHaPartnerParams = LanroLia.Storage.Management.DTO.DtoDeleteHaPartnerParams;
using DtoDeleteDisksParams = LanroLia.Storage.Management.DTO.DtoDeleteDisksParams;
using DtoGetVolumesInfo = LanroLia.Storage.Management.DTO.DtoGetVolumesInfo;
using DtoVolumesInfo = LanroLia.Storage.Management.DTO.DtoVolumesInfo;
using DtoStorageNode = LanroLia.Storage.Management.DTO.DtoStorageNode;
using DtoApplianceCredentials = LanroLia.Storage.Management.DTO.DtoApplianceCredentials;
using DtoDeleteAppliance = LanroLia.Storage.Management.DTO.DtoDeleteAppliance;
using DtoSystemService = LanroLia.Platform.Plugin.VSAManagement.DTO.SystemService.DtoSystemService;
using DtoNodeNetwork = LanroLia.Platform.Plugin.VSAManagement.DTO.DtoNodeNetwork;
using DtoWipeDisksParams = LanroLia.Storage.Management.DTO.DtoWipeDisksParams;
using DtoRemoveOrphanedDevice = LanroLia.Storage.Management.DTO.DtoRemoveOrphanedDevice;
using DtoActionableStorageAlert = LanroLia.Storage.Management.DTO.DtoActionableStorageAlert;
using DtoApplianceCompability = LanroLia.Storage.Management.DTO.DtoApplianceCompability;
using DtoGetJoinPartnerToken = LanroLia.Storage.Management.DTO.DtoGetJoinPartnerToken;
using DtoJoinPartnerToken = LanroLia.Storage.Management.DTO.DtoJoinPartnerToken;
using DtoFixConnectivityData = LanroLia.Storage.Management.DTO.DtoFixConnectivityData;
using DtoFixConnectivityInfo = LanroLia.Storage.Management.DTO.DtoFixConnectivityInfo;
using DtoAddAppliance = LanroLia.Storage.Management.DTO.DtoAddAppliance;
using DtoAddApplianceInfo = LanroLia.Storage.Management.DTO.DtoAddApplianceInfo;

namespace LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces
{
    /// <summary>
    /// An interface can only inherit interfaces, so ServiceApplianceController is itself an
    /// interface, and every implementer must satisfy its members as well as these; internal
    /// visibility keeps the contract within this assembly.
    /// </summary>
    internal interface IVSAFrontController : ServiceApplianceController
    {
        /// <summary>
        /// CreatePools is the only pool operation declared synchronously, so its DtoOperationResult
        /// reaches the caller without an await, unlike EditPoolAsync, RebuildPoolAsync and
        /// DeletePoolAsync.
        /// </summary>
        DtoOperationResult CreatePools(CreationPoolsParams creationPoolsParams, ICommandContext cmdContext);

        Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams,ICommandContext cmdContext);

        Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams, ICommandContext context);

        Task<DtoOperationResult> WipeDisksAsync(DtoWipeDisksParams checkDisksStateParams, ICommandContext cmdContext);

        Task<DtoOperationResult> DeleteDisksAsync(DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext);

        Task<DtoOperationResult> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext);

        /// <summary>
        /// GetPhysicalDisksAsync lists disks for one nodeId, while RescanPhysicalDisksAsync below
        /// accepts several node ids in a single call.
        /// </summary>
        Task<List<StoragePhysicalDisk>> GetPhysicalDisksAsync(string nodeId, ICommandContext context);

        Task<DtoOperationResult> RescanPhysicalDisksAsync(IEnumerable<string> nodesIds, ICommandContext context);

        /// <summary>
        /// CreateVirtualVolumeAsync takes the target nodeId separately from its
        /// HAVirtualDiskCreationParams, whereas the NVMe-oF creation methods that follow carry
        /// everything in one parameter object.
        /// </summary>
        Task<DtoOperationResult> CreateVirtualVolumeAsync(string nodeId, HAVirtualDiskCreationParams createStorageParams, ICommandContext context);

        Task<DtoOperationResult> CreateNvmfVirtualVolumeAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context);

        Task<DtoOperationResult> CreateHaNvmfVirtualVolumeAsync(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context);

        Task<DtoOperationResult> CreateNvmfHaPartnerDeviceAsync(NvmfHaDeviceCreationParams creationParams,
            ICommandContext context);

        Task<DtoOperationResult> SetNvmfHaHeartbeatPolicyAsync(NvmfHaSetHeartbeatPolicyParams heartbeatParams,
            ICommandContext context);

        Task<DtoOperationResult> RemoveNvmfHaPartnerDeviceAsync(NvmfHaPartnerDeletionParams deletionParams,
            ICommandContext context);

        /// <summary>
        /// AddPartnerToHaNvmfVirtualDisk returns a plain Task, so a caller observes only completion
        /// or a faulted task, not the DtoOperationResult its NVMe-oF siblings return.
        /// </summary>
        Task AddPartnerToHaNvmfVirtualDisk(DtoAddNvmfPartnerParams addPartnerParams, ICommandContext context);

        Task<DtoOperationResult> CreateHaVirtualDiskAsync(DtoVirtualVolumeCreateParams createStorageParams, ICommandContext context);

        /// <summary>
        /// ChangeHaCommunicationChannelsAsync and ChangePartnerHaChannelsAsync share the same
        /// parameter name but take different config types, one general and one partner-specific.
        /// </summary>
        Task<DtoOperationResult> ChangeHaCommunicationChannelsAsync(
            DtoHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context);

        Task<DtoOperationResult> ChangePartnerHaChannelsAsync(
            DtoPartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context);

        /// <summary>
        /// MarkAsSynchronizeAsync and HaSynchronization share DtoHaSynchronizationParams, but
        /// HaSynchronization is void and synchronous, so it hands back no task to await and no
        /// result to inspect.
        /// </summary>
        Task MarkAsSynchronizeAsync(DtoHaSynchronizationParams syncParams, ICommandContext context);

        void HaSynchronization(DtoHaSynchronizationParams syncParams, ICommandContext context);

        Task EditHaSynchronizationPriorityAsync(DtoEditHaSyncPriority editParams, ICommandContext context);

        Task EditMaintenanceModeAsync(DtoEditMaintenanceMode editParams, ICommandContext context);

        Task RemoveOrphanedDeviceAsync(DtoRemoveOrphanedDevice removeOrphanedDevice, ICommandContext context);

        /// <summary>
        /// AddHaPartnerAsync takes the VSAManagement DtoAddHaPartnerParams yet returns the
        /// Storage.Management DtoAddPartnerResultInfo, as the aliases at the top resolve them;
        /// RemoveHaPartnerAsync returns no result at all.
        /// </summary>
        Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addHaPartnerParams, ICommandContext context);

        Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteHaPartnerParams, ICommandContext context);

        Task<DtoOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams virtualVolumeDeleteParams, ICommandContext context);

        Task<DtoOperationResult> EditVirtualVolumeAsync(string nodeId, VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context);

        /// <summary>
        /// GetSpdkSettingsAsync needs no command context, while ChangeSpdkSettingsAsync takes one
        /// and returns an SpdkSettings object as the result of the change.
        /// </summary>
        Task<SpdkSettings> GetSpdkSettingsAsync();

        Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings, ICommandContext context);

        Task PrepareSpdkEnvironmentAsync(ICommandContext context);

        Task<List<ApplianceStoragePool>> GetStoragePools(string nodeId, ICommandContext context);

        Task<List<StorageVolume>> GetStorageVolumesAsync(string nodeId, ICommandContext context);

        Task<List<StorageVirtualVolume>> GetVirtualVolumesAsync(string nodeId, bool groupByLun, ICommandContext context);

        /// <summary>
        /// GetPoolsAvailableConfigurationsAsync works from a set of disk identities with no node or
        /// pool id, while the profile-based variant below works from an existing nodeId and poolId.
        /// </summary>
        Task<AvailabilityProfilesInfo> GetPoolsAvailableConfigurationsAsync(
            IEnumerable<DtoPhysicalDiskIdentity> disks, ICommandContext context);

        Task<PoolAvailableConfiguration> GetPoolProfileBasedAvailableConfigurationsAsync(string nodeId, string poolId, ICommandContext context);

        /// <summary>
        /// ActivateLicense is synchronous and returns its LicenseActivateResult directly, whereas
        /// GetLicenseInfo reads license data asynchronously.
        /// </summary>
        LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload, ICommandContext context);

        Task<DtoStorageNodeLicense> GetLicenseInfo(ICommandContext context);

        Task<List<DtoActionableStorageAlert>> GetStorageAlerts(string nodeId, ICommandContext context);

        Task<DtoOperationResult> ChangeAccessRightsAsync(ChangeAccessRightsParams dtoChangeAccessRightsParams, ICommandContext context);

        Task<DtoOperationResult> ChangeHaSyncStrategyAsync(DtoChangeSyncStrategyParams changeParams, ICommandContext context);

        Task<DtoOperationResult> CreateStorageVolumeAsync(string nodeId, CreateStorageVolumesParams createStorageVolumesParams, ICommandContext cmdContext);

        Task<DtoOperationResult> EditStorageVolumeAsync(string nodeId, EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext);

        Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext);

        Task<DtoOperationResult> AssignUserToVolumeAsync(string nodeId,
            DtoAssignUserToVolumeParams dtoAssignUserToVolumeParams, ICommandContext cmdContext);

        Task ChangeUserSshConfigAsync(DtoSetUserSshParams userSshParams, ICommandContext context);

        Task<DtoVolumesInfo> GetVolumesInfoAsync(DtoGetVolumesInfo getVolumesInfo, ICommandContext context);

        /// <summary>
        /// Appliances exposes a read-only dictionary keyed by string, so callers can look up
        /// IStorageAppliance instances but cannot add or remove entries through this property.
        /// </summary>
        IReadOnlyDictionary<string, IStorageAppliance> Appliances { get; }

        /// <summary>
        /// OperationPerformInLocalAppliance answers with a bool per nodeId; with no ICommandContext
        /// parameter, its answer cannot depend on the caller's command context.
        /// </summary>
        bool OperationPerformInLocalAppliance(string nodeId);

        Task<DtoOperationResult> ValidateNodesAsync(DtoHaValidateConfigParams dtoHaValidateConfigParams, ICommandContext context);

        Task<IEnumerable<DtoWidget>> GetWidgets(DtoWidgetQuery query);

        /// <summary>
        /// GetStorageNodes returns an array, and its three flags let a caller request network
        /// adapters, SSH info and hardware info independently of each other.
        /// </summary>
        Task<DtoStorageNode[]> GetStorageNodes(string nodeId, bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo, ICommandContext context);

        /// <summary>
        /// GetLocalNodeNeedRebootState takes no arguments and is synchronous, so it can be called
        /// without a command context.
        /// </summary>
        bool GetLocalNodeNeedRebootState();

        DtoNodePerformance GetResourceStatistic(string nodeId, string resourceGroup, DtoPerformanceDataQuery query);

        Task<IEnumerable<DtoNodeNetwork>> GetStorageNetwork(string hostId);

        Task<IEnumerable<DtoRdmaSupportInfo>> GetRdmaSupportAsync(string nodeId);

        Task<DtoNetworkAdapter> GetManagementAdapter();

        Task UpdateNodesNetworkAdapterSettingsAsync(DtoNodesNetworkAdapterSettings settings, ICommandContext context);

        /// <summary>
        /// ValidateNetworkConfigAsync, PrepareLocalNetworksAsync and ValidateLocalNodeNetworkAsync
        /// take network config objects, while RollbackLocalNetworkAsync below takes a sequence of
        /// DtoTransaction items instead of a config.
        /// </summary>
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateNetworkConfigAsync(DtoHaNetworksConfig networksConfig, ICommandContext context);
        Task<DtoNetworkValidationPreparingResult> PrepareLocalNetworksAsync(DtoHaNetworksConfig networksConfig, ICommandContext context);
        Task<IEnumerable<DtoNetworkValidationResult>> ValidateLocalNodeNetworkAsync(DtoHaNetworksValidationConfig networksConfig, ICommandContext context);

        Task RollbackLocalNetworkAsync(IEnumerable<DtoTransaction> transactions,
            ICommandContext context);

        /// <summary>
        /// ChangeTimeZoneSettings, ChangeHostNetworkSettings and ChangePowerState are void and
        /// synchronous, so any failure can reach the caller only as an exception.
        /// </summary>
        void ChangeTimeZoneSettings(DtoTimeZoneSettings dtoTimeZoneSettings, ICommandContext context);

        void ChangeHostNetworkSettings(string newHostName, ICommandContext context);

        void ChangePowerState(string hostId, DtoPowerStateSettings powerSettings, ICommandContext context);

        /// <summary>
        /// CheckCompatibiltyAsync, GetJoinSettings, GetJoinPartnerTokenAsync, FixConnectivityAsync,
        /// JoinApplianceRequestAsync and AddStorageApplianceAsync form the appliance-joining group;
        /// GetJoinSettings and GetJoinPartnerTokenAsync take no ICommandContext.
        /// </summary>
        Task<DtoApplianceCompability> CheckCompatibiltyAsync(string nodeId, DtoApplianceCredentials credentials, ICommandContext context);

        DtoJoinSettings GetJoinSettings();

        Task<DtoJoinPartnerToken> GetJoinPartnerTokenAsync(DtoGetJoinPartnerToken partnerData);

        Task<DtoFixConnectivityInfo> FixConnectivityAsync(DtoFixConnectivityData connectivityData, ICommandContext context);

        /// <summary>
        /// JoinApplianceRequestAsync returns the same DtoAddAppliance type it receives, together
        /// with the nodeId it is addressed to.
        /// </summary>
        Task<DtoAddAppliance> JoinApplianceRequestAsync(string nodeId, DtoAddAppliance appliance, ICommandContext context);

        Task<DtoAddApplianceInfo> AddStorageApplianceAsync(DtoApplianceCredentials appliance, ICommandContext context);

        Task<DtoOperationResult> DeleteStorageApplianceAsync(DtoDeleteAppliance deleteAppliance, ICommandContext context);

        Task UpdateStorageDataAsync(UpdateDataConfig updateDataConfig, ICommandContext context);

        /// <summary>
        /// GetSystemServices filters by a serviceId string; ChangeServiceState is synchronous and
        /// takes its command as a plain string, so the accepted commands are not constrained by the
        /// type system here.
        /// </summary>
        Task<List<DtoSystemService>> GetSystemServices(string serviceId);

        DtoOperationResult ChangeServiceState(string idService, string command, ICommandContext cmdContext);

        /// <summary>
        /// CreateUserAsync and CreatePrivilegedUserAsync both return a DtoUserNodeIdentity, the
        /// same identity type RemoveUsersAsync accepts and GetUserAccessData looks up.
        /// </summary>
        Task<DtoUserNodeIdentity> CreateUserAsync(DtoUserCreationContext creationContext, ICommandContext commandContext);

        Task<DtoUserNodeIdentity> CreatePrivilegedUserAsync(DtoPrivilegedUserCreationContext creationContext, ICommandContext commandContext);

        Task RemoveUsersAsync(IEnumerable<DtoUserNodeIdentity> users, ICommandContext context);

        Task EditUserAsync(DtoUserEditContext editContext, ICommandContext commandContext);

        Task EditPrivilegedUserAsync(DtoPrivilegedUserEditContext editContext, ICommandContext commandContext);

        Task<IEnumerable<DtoUserNode>> GetUsersAsync(string nodeId, ICommandContext context);

        Task<IEnumerable<DtoUserAccessData>> GetUsersAccessDataAsync(string nodeId, ICommandContext context);

        Task<DtoUserAccessData> GetUserAccessData(DtoUserNodeIdentity userIdentity, ICommandContext context);

        /// <summary>
        /// GetGroups, RegisterUser, UnregisterUser and GetPermissions take no ICommandContext,
        /// while CreateGroup, EditGroup and RemoveGroups do; all seven are synchronous, unlike
        /// ChangeUserRolesAsync and GetRolesAsync.
        /// </summary>
        IEnumerable<IAccessGroup> GetGroups();

        void RegisterUser(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds);

        void UnregisterUser(IUserIdentity user);

        Task ChangeUserRolesAsync(DtoUserAccessEditContext editContext, ICommandContext commandContext);

        void CreateGroup(DtoGroupCreationContext creationContext, ICommandContext commandContext);

        void EditGroup(GroupEditContext editContext, ICommandContext commandContext);

        void RemoveGroups(IEnumerable<DtoGroupIdentity> groups, ICommandContext commandContext);

        Task<IEnumerable<AccessRole>> GetRolesAsync(ICommandContext context);

        IEnumerable<Permissions> GetPermissions();

        /// <summary>
        /// UserContainsAnyRole takes RoleType values, whereas RegisterUser above takes DtoRoleType,
        /// so callers working with one must supply the type each member declares.
        /// </summary>
        Task<bool> UserContainsAnyRole(IUserIdentity user, IEnumerable<RoleType> roles);

        /// <summary>
        /// File share reads, updates and reservation checks are synchronous, while only the two
        /// create calls are asynchronous; SMB and NFS each get their own get, create, update and
        /// reservation-check member.
        /// </summary>
        IEnumerable<DtoUserInfoSMB> GetAvailableUsersSMB(string nodeId, ICommandContext context);

        DtoFileShareDefaults GetFileSharesDefaults(string nodeId, ICommandContext context);

        IEnumerable<DtoFileShareInfo> GetFileShares(string nodeId, ICommandContext context);

        DtoFileShareInfoSMB GetFileShareSMB(string nodeId, string shareId, ICommandContext context);

        DtoFileShareInfoNFS GetFileShareNFS(string nodeId, string shareId, ICommandContext context);

        Task<DtoFileShareInfoSMB> CreateFileShareSMBAsync(DtoFileShareCreateParamsSMB pars, ICommandContext context);

        Task<DtoFileShareInfoNFS> CreateFileShareNfsAsync(DtoFileShareCreateParamsNFS pars, ICommandContext context);

        DtoFileShareInfoSMB UpdateFileShareSMB(DtoFileShareUpdateParamsSMB pars, ICommandContext context);

        DtoFileShareInfoNFS UpdateFileShareNFS(DtoFileShareUpdateParamsNFS pars, ICommandContext context);

        /// <summary>
        /// RemoveFileShare, ReservateFileShare and RemoveFileShareReservation each take one
        /// parameter type used for both protocols.
        /// </summary>
        void RemoveFileShare(DtoFileShareDeleteParams pars, ICommandContext context);

        DtoFileShareReservationInfo ReservateFileShare(DtoFileShareReservationParams pars, ICommandContext context);

        bool HasFileShareReservationsSMB(string nodeId, ICommandContext context);

        bool HasFileShareReservationsNFS(string nodeId, ICommandContext context);

        void RemoveFileShareReservation(DtoFileShareReservationDeleteParams pars, ICommandContext context);

        Task<List<DtoStorageVTLDevice>> GetVTLDevicesAsync(string nodeId, ICommandContext context);

        Task CreateVTLDeviceAsync(DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context);

        /// <summary>
        /// AddVtlTapeAsync is the only VTL member taking vtlId and nodeId as separate arguments
        /// alongside its parameter object.
        /// </summary>
        Task AddVtlTapeAsync(string vtlId, string nodeId, DtoAddVTLTapeParams addVTLTapeParams, ICommandContext context);

        Task DeleteVTLDeviceAsync(DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context);

        Task WriteProtectOfTapesAsync(DtoWriteProtectTapeParams writeProtectTapeParams, ICommandContext context);

        Task MoveVTLTapesAsync(DtoMoveVTLTapeParams moveVTLTapeParams, ICommandContext context);

        Task DeleteVtlTapesAsync(DtoDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context);

        /// <summary>
        /// GetApplianceConfiguration returns a DtoStorageConfiguration, the same type
        /// ImportApplianceConfiguration accepts, so an exported configuration can be passed
        /// straight back to the synchronous import.
        /// </summary>
        Task<DtoStorageConfiguration> GetApplianceConfiguration(ICommandContext commandContext);

        DtoApplainceConfigurationResponse ImportApplianceConfiguration(DtoStorageConfiguration configuration, ICommandContext commandContext);

        /// <summary>
        /// GetTasksAsync pages through tasks per nodeId with DtoPaginationParams; GetTask and
        /// CancelTask work from a taskId alone, with no command context, and CancelTask reports its
        /// outcome as a bool.
        /// </summary>
        Task<IEnumerable<DtoTask>> GetTasksAsync(DtoPaginationParams pagination, string nodeId, ICommandContext context);

        Task<DtoTask> GetTask(string taskId);

        bool CancelTask(string taskId);

        /// <summary>
        /// NotificationVersion is the only member here taking ICommandMetadata instead of
        /// ICommandContext.
        /// </summary>
        void NotificationVersion(DtoVersionData data, ICommandMetadata metadata);

        /// <summary>
        /// GetEvents pages like GetTasksAsync but wraps its VsaEventLog items in a
        /// DtoCollectionPage; CreateEvent is void and takes no context.
        /// </summary>
        Task<DtoCollectionPage<VsaEventLog>> GetEvents(DtoPaginationParams pagination, string nodeId, ICommandContext context);

        void CreateEvent(DtoEventCreateParams eventCreateParams);

        /// <summary>
        /// CheckDiskAssociatedVmfsStorageAsync and RescanDatastoreAsync take a DtoPluginUISession
        /// in addition to the command context.
        /// </summary>
        Task<DtoDatastore> CheckDiskAssociatedVmfsStorageAsync(
            string nodeId, string volumeId, DtoPluginUISession session, ICommandContext context);

        Task<DtoDatastoreCreateValidation> ValidateVmfsStorageCreationConditionsAsync(DtoValidateVMFSStorageNodeParams par, ICommandContext context);

        /// <summary>
        /// CreateVmfsDatastoreAsync is keyed by a virtualDiskTaskId rather than by a node or volume
        /// id, and NotifyApplianceChangesAsync below likewise takes a changesTaskId.
        /// </summary>
        Task<DtoOperationResult> CreateVmfsDatastoreAsync(string virtualDiskTaskId, DtoDatastoreCreateParams datastoreParams, ICommandContext context);

        Task NotifyApplianceChangesAsync(string changesTaskId, DtoApplianceChanges changes, ICommandContext context);

        Task<DtoVCenterUserResponse> GetDefaultVCenterUserAsync(ICommandContext context);

        Task<DtoVCenterPluginResponse> ChangeDefaultVCenterUserAsync(DtoVCenterUser user, ICommandContext context);

        /// <summary>
        /// GetPluginInfoAsync and the three TryGet variants all return
        /// DtoVCenterPluginIntegrationInfo; the external variant adds an endpoint, the plain
        /// variant DtoAttemptParams, and the fast variant takes only the context.
        /// </summary>
        Task<DtoVCenterPluginIntegrationInfo> GetPluginInfoAsync(ICommandContext context);

        Task<DtoOperationResult> RescanDatastoreAsync(DtoPluginUISession pluginSession, DtoPluginTaskContext pluginContext,
            ICommandContext context);

        Task<DtoVCenterPluginIntegrationInfo> TryGetExternalPluginInfoAsync(string endpoint, DtoAttemptParams pars,
            ICommandContext context);

        Task<DtoVCenterPluginIntegrationInfo> TryGetPluginInfoAsync(DtoAttemptParams pars, ICommandContext context);

        Task<DtoVCenterPluginIntegrationInfo> TryGetPluginInfoFastAsync(ICommandContext context);

        /// <summary>
        /// RegisterIscsiHaCreationTaskAsync and CompleteIscsiHaCreationTaskAsync both return a
        /// plain Task, so completion or a faulted task is all a caller observes from either.
        /// </summary>
        Task RegisterIscsiHaCreationTaskAsync(DtoVirtualVolumeRegisterParams registerParams, ICommandContext context);

        Task CompleteIscsiHaCreationTaskAsync(DtoVirualVolumeCompletedParams completedParams, ICommandContext context);
    }
}
