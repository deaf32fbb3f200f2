/*
 * Turns each front-end command into a call on the right service. Most methods are one-line
 * forwards to a service of the storage manager or to a part held in the Parts object passed to the
 * constructor. Plugin DTOs are converted to storage library types and back with the shared mapper
 * where the two differ. Node ids are resolved by GetAppliance, where an empty id means the local
 * appliance. Some calls block on async work, while synchronous validators and file share creation
 * are pushed to the thread pool with Task.Run so the command can still return a Task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Security;
using LanroLia.Platform.Plugin.VSA.DTO.Widgets;
using LanroLia.Platform.Plugin.VSAManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.DistributedLock;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;
using LanroLia.Platform.Plugin.VSAManagement.DTO.EventBus;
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
using LanroLia.Platform.Plugin.VSAManagement.FileSharesManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserEnvironmentManagement;
using LanroLia.Platform.Plugin.VSAManagement.VCenterPlugin;
using LanroLia.Platform.Plugin.VSAManagement.VSA;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Configuration;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NodesValidation;
using LanroLia.Platform.Plugin.VSAManagement.VSA.PoolProfiles;
using LanroLia.Platform.Plugin.VSAManagement.VSA.ServiceManagement;
using LanroLia.PlatformPlugins.VSAManagement.Controllers.Interfaces;
using LanroLia.Storage.Management.DistributedLock;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.EventsBus;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.Services.Volumes;
using LanroLia.Storage.Management.Storage.Services.VTL;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Utils;
using RemoteNodeClient;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Models;
using UserManagement.DTO;
using Task = System.Threading.Tasks.Task;
using DtoApplianceRequestEnum = LanroLia.Storage.Management.DTO.DtoApplianceRequestEnum;
using DtoFixConnectivityResult = LanroLia.Storage.Management.DTO.DtoFixConnectivityResult;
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
using DtoEventMessage = LanroLia.Platform.Plugin.VSAManagement.DTO.EventBus.DtoEventMessage;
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

namespace LanroLia.PlatformPlugins.VSAManagement.Controllers
{
    /// <summary>
    /// The plugin's one entry to its parts: each command goes to the storage manager of the
    /// storage library, or to the plugin part that owns the job (users, file shares, network
    /// validation, services, configuration, tasks, events, vCenter).
    /// </summary>
    internal class VSAFrontController : IVSAFrontController
    {
        /// <summary>
        /// The parts the controller hands the commands to; VSAManagementLibrary fills them.
        /// </summary>
        internal class Parts
        {
            /// <summary>
            /// Source of the appliance dictionary, the local appliance, and the pool, disk, virtual
            /// volume and network services used across most regions below.
            /// </summary>
            public LanroLia.Storage.Management.IStorageManager StorageManager;
            public IVolumeManagementService VolumeManagementService;
            public IVTLDevicesManagementService VTLDevicesManagementService;
            public IEventReceiver EventReceiver;
            public ISecurityProvider SecurityProvider;
            /// <summary>
            /// Converts between plugin DTOs and storage library types in both directions; used
            /// wherever the two sides' types differ.
            /// </summary>
            public ComponentsModelMapper Mapper;
            /// <summary>
            /// Builds the IUserController that the UserController property returns, and is called
            /// on every read of that property.
            /// </summary>
            public LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserControllers.CommonUserControllerFactory UserControllerFactory;
            /// <summary>
            /// Made from the appliances of the moment on each use, so partner nodes joined later are served.
            /// </summary>
            public IUserController UserController => UserControllerFactory.Create();
            /// <summary>
            /// Within this class only UnregisterUser calls it; the other user commands go through
            /// UserController.
            /// </summary>
            public LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.IUserAccessControlManager AccessControlManager;
            public IUserEnvironmentController UserEnvironmentController;
            /// <summary>
            /// Every file share command is forwarded to this one instance.
            /// </summary>
            public FileSharesManager FileSharesManager;
            public IVCenterPluginManager VCenterPluginManager;
            /// <summary>
            /// Serves widgets, storage nodes, performance data, time zone and power changes,
            /// version notices and the storage network listing, and is handed to each HA network
            /// validator.
            /// </summary>
            public IVSAManagement VSAManagement;
            /// <summary>
            /// Asked for a fresh connection validator on every network validation call, with the
            /// validator type and context of that call.
            /// </summary>
            public HaNetworkValidatorsFactory HaNetworkValidatorsFactory;
            public ServiceManager ServiceManager;
            public ApplianceConfigurationManager ApplianceConfigurationManager;
            /// <summary>
            /// Pages, single lookups and cancellation of tasks all go through this part.
            /// </summary>
            public ITaskController TaskController;
            public NodesValidator NodesValidator;
            /// <summary>
            /// Maps a node id to the pool configuration provider for that node. It is called on
            /// each request and may be given null when a disk list is empty.
            /// </summary>
            public Func<string, IPoolConfigurationProvider> PoolConfigurationProviders;
        }

        /// <summary>
        /// The controller keeps the Parts reference and reads its fields on every call, so a field
        /// assigned after construction is what later calls use.
        /// </summary>
        private readonly Parts _parts;
        /// <summary>
        /// Shortcuts to the storage manager and mapper in Parts, read through on each use.
        /// </summary>
        private LanroLia.Storage.Management.IStorageManager Storage => _parts.StorageManager;
        private ComponentsModelMapper Mapper => _parts.Mapper;

        public VSAFrontController(Parts parts)
        {
            _parts = parts;
        }

        /// <summary>
        /// The storage manager's current appliance dictionary keyed by node id, read through on
        /// each access, so appliances joined later are included.
        /// </summary>
        public IReadOnlyDictionary<string, IStorageAppliance> Appliances => Storage.StorageAppliances;

        /// <summary>
        /// The local appliance as the storage manager reports it at each access.
        /// </summary>
        private IStorageAppliance Local => Storage.LocalStorageAppliance;

        /// <summary>
        /// Null or empty returns the local appliance; any other id must be a key of Appliances.
        /// Example: GetAppliance("") gives Local, while an id missing from the dictionary throws
        /// ArgumentException naming that id, which FixConnectivityAsync catches and reports.
        /// </summary>
        private IStorageAppliance GetAppliance(string nodeId)
        {
            if (string.IsNullOrEmpty(nodeId))
                return Local;
            return Appliances.TryGetValue(nodeId, out var appliance)
                ? appliance
                : throw new ArgumentException($"Storage node with ID {nodeId} not found.");
        }

        /// <summary>
        /// True for a null or empty id, or one equal to the local appliance's Id. The comparison is
        /// ordinal and case-sensitive, so an id in different case counts as remote.
        /// </summary>
        public bool OperationPerformInLocalAppliance(string nodeId) => string.IsNullOrEmpty(nodeId) || nodeId == Local.Id;

        #region Locks and external events

        /// <summary>
        /// Locks are always taken on the local appliance. The descriptor is mapped to the storage
        /// library type, the acquire call is waited on synchronously, and the resulting identity is
        /// mapped back. The calling thread is blocked until it completes, and an exception from the
        /// call is rethrown as is rather than wrapped.
        /// </summary>
        public DtoLockIdentity AcquireLock(DtoLockDescriptor lockDescriptor)
            => Mapper.Map<DtoLockIdentity>(Local.AcquireLockAsync(Mapper.Map<LockDescriptor>(lockDescriptor)).GetAwaiter().GetResult());

        /// <summary>
        /// Blocks the same way until the local appliance has released the lock with this uid.
        /// </summary>
        public void ReleaseLock(string lockUid) => Local.ReleaseLockAsync(lockUid).GetAwaiter().GetResult();

        /// <summary>
        /// The DTO is mapped to the event bus's EventMessage before it is pushed; AsTask turns the
        /// receiver's result into the Task this method must return.
        /// </summary>
        public Task PutExternalEventAsync(DtoEventMessage eventMessage)
            => _parts.EventReceiver.PushExternalEvent(Mapper.Map<EventMessage>(eventMessage)).AsTask();

        #endregion

        #region Pools and disks

        /// <summary>
        /// Materialises the results once, then reports failure if any pool failed, with the
        /// failures' messages joined by newlines; pools that succeeded are not mentioned. Example:
        /// three pools where two fail with messages A and B give a false result whose message is A,
        /// a newline, then B. An empty result list gives Complete.
        /// </summary>
        public DtoOperationResult CreatePools(CreationPoolsParams creationPoolsParams, ICommandContext cmdContext)
        {
            var results = Storage.PoolManagementService.CreatePools(creationPoolsParams, cmdContext).ToList();
            var failed = results.Where(p => !p.Successfully).ToList();
            return failed.Any()
                ? new DtoOperationResult(false, string.Join(Environment.NewLine, failed.Select(p => p.Message)))
                : DtoOperationResult.Complete();
        }

        /// <summary>
        /// The node id is taken from the params object itself.
        /// </summary>
        public Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams, ICommandContext cmdContext)
            => Storage.PoolManagementService.EditPoolAsync(editingPoolParams.NodeId, editingPoolParams, cmdContext);

        public Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams, ICommandContext context)
            => Storage.PoolManagementService.RebuildPoolAsync(rebuildPoolParams, context);

        /// <summary>
        /// Disk wiping and deletion are passed to the disk service unchanged, with the command
        /// context.
        /// </summary>
        public Task<DtoOperationResult> WipeDisksAsync(DtoWipeDisksParams checkDisksStateParams, ICommandContext cmdContext)
            => Storage.DiskManagmentService.WipeDisksAsync(checkDisksStateParams, cmdContext);

        public Task<DtoOperationResult> DeleteDisksAsync(DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext)
            => Storage.DiskManagmentService.DeleteDisksAsync(deleteDisksParams, cmdContext);

        /// <summary>
        /// Only the success flag and message of the service's result are copied into a new
        /// DtoOperationResult.
        /// </summary>
        public async Task<DtoOperationResult> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext)
        {
            var result = await Storage.PoolManagementService.DeletePoolAsync(deletePoolParams, cmdContext);
            return new DtoOperationResult(result.Successfully, result.Message);
        }

        /// <summary>
        /// Physical disk and pool listings, and the rescan of the given nodes, go to the storage
        /// manager's services as they are.
        /// </summary>
        public Task<List<StoragePhysicalDisk>> GetPhysicalDisksAsync(string nodeId, ICommandContext context)
            => Storage.DiskManagmentService.GetPhysicalDisksAsync(nodeId, context);

        public Task<DtoOperationResult> RescanPhysicalDisksAsync(IEnumerable<string> nodesIds, ICommandContext context)
            => Storage.DiskManagmentService.RescanPhysicalDisksAsync(nodesIds, context);

        public Task<List<ApplianceStoragePool>> GetStoragePools(string nodeId, ICommandContext context)
            => Storage.PoolManagementService.GetStoragePools(nodeId, context);

        /// <summary>
        /// The provider is chosen by the node id of the first disk, so all the disks are served by
        /// that node's provider; an empty list passes null to the provider function.
        /// </summary>
        public Task<AvailabilityProfilesInfo> GetPoolsAvailableConfigurationsAsync(IEnumerable<DtoPhysicalDiskIdentity> disks, ICommandContext context)
            => _parts.PoolConfigurationProviders(disks.FirstOrDefault()?.NodeId).GetProfilesInfoAsync(disks, context);

        /// <summary>
        /// Here the same node id both chooses the provider and is passed on to it.
        /// </summary>
        public Task<PoolAvailableConfiguration> GetPoolProfileBasedAvailableConfigurationsAsync(string nodeId, string poolId, ICommandContext context)
            => _parts.PoolConfigurationProviders(nodeId).GetPoolAvailableConfigurationsAsync(nodeId, poolId, context);

        #endregion

        #region Virtual volumes and HA

        /// <summary>
        /// Virtual volume listing and creation go to the virtual volume service, with groupByLun
        /// passed through as given.
        /// </summary>
        public Task<List<StorageVirtualVolume>> GetVirtualVolumesAsync(string nodeId, bool groupByLun, ICommandContext context)
            => Storage.VirtualVolumeManagementService.GetVirtualVolumesAsync(nodeId, groupByLun, context);

        /// <summary>
        /// Forwards to CreateSimpleVirtualVolumeAsync, with the HAVirtualDiskCreationParams passed
        /// unchanged.
        /// </summary>
        public Task<DtoOperationResult> CreateVirtualVolumeAsync(string nodeId, HAVirtualDiskCreationParams createStorageParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.CreateSimpleVirtualVolumeAsync(nodeId, createStorageParams, context);

        public Task<DtoOperationResult> CreateNvmfVirtualVolumeAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.CreateNvmfVirtualVolumeAsync(creationParams, context);

        public Task<DtoOperationResult> CreateHaNvmfVirtualVolumeAsync(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.CreateHaNvmfVirtualVolumeAsync(creationParams, context);

        public Task<DtoOperationResult> CreateNvmfHaPartnerDeviceAsync(NvmfHaDeviceCreationParams creationParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.CreateNvmfHaPartnerDeviceAsync(creationParams, context);

        /// <summary>
        /// Goes straight to the appliance named by NodeId (empty means local) instead of through
        /// the virtual volume service. The params are mapped to HaCommunicationChannelsConfig, and
        /// Complete is returned once the call ends, so failures surface as exceptions, not as a
        /// false result.
        /// </summary>
        public async Task<DtoOperationResult> SetNvmfHaHeartbeatPolicyAsync(NvmfHaSetHeartbeatPolicyParams heartbeatParams, ICommandContext context)
        {
            await GetAppliance(heartbeatParams.NodeId).ChangeNvmfHaCommunicationChannelsAsync(Mapper.Map<HaCommunicationChannelsConfig>(heartbeatParams), context);
            return DtoOperationResult.Complete();
        }

        public Task<DtoOperationResult> RemoveNvmfHaPartnerDeviceAsync(NvmfHaPartnerDeletionParams deletionParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.RemoveNvmfHaPartnerDeviceAsync(deletionParams, context);

        /// <summary>
        /// Reuses the partner device creation of CreateNvmfHaPartnerDeviceAsync after mapping the
        /// DTO. The operation result is still produced, but the declared Task type hides it from
        /// callers.
        /// </summary>
        public Task AddPartnerToHaNvmfVirtualDisk(DtoAddNvmfPartnerParams addPartnerParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.CreateNvmfHaPartnerDeviceAsync(Mapper.Map<NvmfHaDeviceCreationParams>(addPartnerParams), context);

        /// <summary>
        /// HA disk creation and the channel changes map the plugin DTO to the storage library type
        /// before the call.
        /// </summary>
        public Task<DtoOperationResult> CreateHaVirtualDiskAsync(DtoVirtualVolumeCreateParams createStorageParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.CreateHaVirtualDiskAsync(Mapper.Map<HAVirtualDiskCreationParams>(createStorageParams), context);

        public Task<DtoOperationResult> ChangeHaCommunicationChannelsAsync(DtoHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context)
            => Storage.VirtualVolumeManagementService.ChangeHaCommunicationChannelsAsync(Mapper.Map<HaCommunicationChannelsConfig>(haCommunicationChannelsConfig), context);

        public Task<DtoOperationResult> ChangePartnerHaChannelsAsync(DtoPartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context)
            => Storage.VirtualVolumeManagementService.ChangePartnerHaChannelsAsync(Mapper.Map<PartnerHaCommunicationChannelsConfig>(haCommunicationChannelsConfig), context);

        /// <summary>
        /// The service call is synchronous and runs before the completed task is returned. The work
        /// therefore happens on the caller's thread, and an exception is thrown from the call
        /// itself rather than stored in a task.
        /// </summary>
        public Task MarkAsSynchronizeAsync(DtoHaSynchronizationParams syncParams, ICommandContext context)
        {
            Storage.VirtualVolumeManagementService.MarkAsSynchronization(syncParams, context);
            return Task.CompletedTask;
        }

        public void HaSynchronization(DtoHaSynchronizationParams syncParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.HaSynchronization(syncParams, context);

        /// <summary>
        /// Same pattern as MarkAsSynchronizeAsync: synchronous work, then an already completed
        /// task.
        /// </summary>
        public Task EditHaSynchronizationPriorityAsync(DtoEditHaSyncPriority editParams, ICommandContext context)
        {
            Storage.VirtualVolumeManagementService.EditHaSynchronizationPriority(editParams);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the service's own task instead of a completed one.
        /// </summary>
        public Task EditMaintenanceModeAsync(DtoEditMaintenanceMode editParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.SwitchMaintenanceModeAsync(editParams);

        /// <summary>
        /// Deletes through the appliance chosen by NodeId, which also receives that id, with the
        /// DTO mapped to VirtualVolumeDeleteParams. Unlike DeleteVirtualVolumeAsync, this does not
        /// go through the virtual volume service.
        /// </summary>
        public Task RemoveOrphanedDeviceAsync(DtoRemoveOrphanedDevice removeOrphanedDevice, ICommandContext context)
            => GetAppliance(removeOrphanedDevice.NodeId).DeleteVirtualVolumeAsync(removeOrphanedDevice.NodeId,
                Mapper.Map<VirtualVolumeDeleteParams>(removeOrphanedDevice), context);

        /// <summary>
        /// The using alias points the short name at the plugin DTO, so the storage library type of
        /// the same name is written out in full as the mapping target.
        /// </summary>
        public Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addHaPartnerParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.AddHaPartnerAsync(Mapper.Map<LanroLia.Storage.Management.DTO.DtoAddHaPartnerParams>(addHaPartnerParams), context);

        /// <summary>
        /// Here the alias names the storage library type, so the params are passed without mapping.
        /// </summary>
        public Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteHaPartnerParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.RemoveHaPartnerAsync(deleteHaPartnerParams, context);

        public Task<DtoOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams virtualVolumeDeleteParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.DeleteVirtualVolumeAsync(nodeId, virtualVolumeDeleteParams, context);

        /// <summary>
        /// Delete and edit take the node id separately from their params and pass both on.
        /// </summary>
        public Task<DtoOperationResult> EditVirtualVolumeAsync(string nodeId, VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.EditVirtualVolumeAsync(nodeId, virtualVolumeEditParams, context);

        public Task RegisterIscsiHaCreationTaskAsync(DtoVirtualVolumeRegisterParams registerParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.RegisterIscsiHaCreationTask(registerParams, context);

        public Task CompleteIscsiHaCreationTaskAsync(DtoVirualVolumeCompletedParams completedParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.CompleteIscsiHaCreationTask(completedParams, context);

        public Task<DtoOperationResult> ChangeAccessRightsAsync(ChangeAccessRightsParams dtoChangeAccessRightsParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.ChangeAccessRightsAsync(dtoChangeAccessRightsParams, context);

        /// <summary>
        /// Mapped to the storage library's own sync strategy params before the call.
        /// </summary>
        public Task<DtoOperationResult> ChangeHaSyncStrategyAsync(DtoChangeSyncStrategyParams changeParams, ICommandContext context)
            => Storage.VirtualVolumeManagementService.ChangeHaSyncStrategyAsync(Mapper.Map<DtoStorageChangeSyncStrategyParams>(changeParams), context);

        /// <summary>
        /// Answered by the NodesValidator part rather than the storage manager.
        /// </summary>
        public Task<DtoOperationResult> ValidateNodesAsync(DtoHaValidateConfigParams dtoHaValidateConfigParams, ICommandContext context)
            => _parts.NodesValidator.ValidateNodesAsync(dtoHaValidateConfigParams, context);

        #endregion

        #region SPDK

        /// <summary>
        /// SPDK settings are read and changed only on the local appliance; preparing the
        /// environment instead goes through the virtual volume service with the command context.
        /// </summary>
        public Task<SpdkSettings> GetSpdkSettingsAsync() => Local.GetSpdkSettingsAsync();

        public Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings, ICommandContext context) => Local.ChangeSpdkSettingsAsync(settings);

        public Task PrepareSpdkEnvironmentAsync(ICommandContext context) => Storage.VirtualVolumeManagementService.PrepareSpdkEnvironmentAsync(context);

        #endregion

        #region Storage volumes

        /// <summary>
        /// Volume commands use the volume service held in Parts, not a service of the storage
        /// manager.
        /// </summary>
        public Task<List<StorageVolume>> GetStorageVolumesAsync(string nodeId, ICommandContext context)
            => _parts.VolumeManagementService.GetStorageVolumesAsync(nodeId, context);

        public Task<DtoOperationResult> CreateStorageVolumeAsync(string nodeId, CreateStorageVolumesParams createStorageVolumesParams, ICommandContext cmdContext)
            => _parts.VolumeManagementService.CreateStorageVolumeAsync(nodeId, createStorageVolumesParams, cmdContext);

        public Task<DtoOperationResult> EditStorageVolumeAsync(string nodeId, EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext)
            => _parts.VolumeManagementService.EditStorageVolumeAsync(nodeId, editStorageVolumeParams, cmdContext);

        public Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext)
            => _parts.VolumeManagementService.DeleteStorageVolumeAsync(deleteStorageVolumeParams, cmdContext);

        public Task<DtoVolumesInfo> GetVolumesInfoAsync(DtoGetVolumesInfo getVolumesInfo, ICommandContext context)
            => _parts.VolumeManagementService.GetVolumesInfoAsync(getVolumesInfo, context);

        /// <summary>
        /// UserController builds a new controller from the factory, so the assignment sees the
        /// appliances of the moment. Complete is returned only after it finishes, and failures
        /// propagate as exceptions.
        /// </summary>
        public async Task<DtoOperationResult> AssignUserToVolumeAsync(string nodeId, DtoAssignUserToVolumeParams dtoAssignUserToVolumeParams, ICommandContext cmdContext)
        {
            await _parts.UserController.AssignUserToVolumeAsync(dtoAssignUserToVolumeParams, cmdContext);
            return DtoOperationResult.Complete();
        }

        #endregion

        #region License and alerts

        /// <summary>
        /// Licence activation and reading apply to the local appliance only.
        /// </summary>
        public LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload, ICommandContext context) => Local.ActivateLicense(licenseUpload, context);

        public Task<DtoStorageNodeLicense> GetLicenseInfo(ICommandContext context) => Local.GetLicenseAsync(context);

        /// <summary>
        /// An empty id covers every appliance and any other id exactly one, with an unknown id
        /// throwing. Appliances are asked one after another in dictionary order and their alerts
        /// appended, so two appliances with 2 and 3 alerts give 5 entries. An exception from any
        /// appliance ends the call with no partial list. Each alert's five fields are copied into a
        /// DtoActionableStorageAlert.
        /// </summary>
        public async Task<List<DtoActionableStorageAlert>> GetStorageAlerts(string nodeId, ICommandContext context)
        {
            var appliances = string.IsNullOrEmpty(nodeId) ? Appliances.Values : new[] { GetAppliance(nodeId) };
            var alerts = new List<DtoActionableStorageAlert>();
            foreach (var appliance in appliances)
                alerts.AddRange((await appliance.GetAlerts(context)).Select(p => new DtoActionableStorageAlert
                    { NodeId = p.NodeId, NodeName = p.NodeName, Entity = p.Entity, EntityName = p.EntityName, Description = p.Description }));
            return alerts;
        }

        #endregion

        #region Appliances and cluster

        /// <summary>
        /// The widgets are computed synchronously and wrapped in a completed task.
        /// </summary>
        public Task<IEnumerable<DtoWidget>> GetWidgets(DtoWidgetQuery query) => Task.FromResult(_parts.VSAManagement.GetWidgets(query));

        /// <summary>
        /// The three include flags are passed to VSAManagement unchanged.
        /// </summary>
        public Task<DtoStorageNode[]> GetStorageNodes(string nodeId, bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo, ICommandContext context)
            => _parts.VSAManagement.GetStorageNodes(nodeId, includeNetworkAdapters, includeSshInfo, includeHardwareInfo, context);

        /// <summary>
        /// Reads the reboot flag of the local appliance only.
        /// </summary>
        public bool GetLocalNodeNeedRebootState() => Local.NeedReboot;

        public DtoNodePerformance GetResourceStatistic(string nodeId, string resourceGroup, DtoPerformanceDataQuery query)
            => _parts.VSAManagement.GetResourceStatistic(nodeId, resourceGroup, query);

        public void ChangeTimeZoneSettings(DtoTimeZoneSettings dtoTimeZoneSettings, ICommandContext context)
            => _parts.VSAManagement.ChangeTimeZoneSettings(dtoTimeZoneSettings, context);

        public void ChangePowerState(string hostId, DtoPowerStateSettings powerSettings, ICommandContext context)
            => _parts.VSAManagement.ChangePowerState(hostId, powerSettings, context);

        /// <summary>
        /// Version data arrives with command metadata instead of a command context and is forwarded
        /// as is.
        /// </summary>
        public void NotificationVersion(DtoVersionData data, ICommandMetadata metadata) => _parts.VSAManagement.NotificationVersion(data, metadata);

        /// <summary>
        /// A joining node receives this node's certificate, to trust the calls it makes.
        /// </summary>
        public DtoJoinSettings GetJoinSettings()
        {
            // The certificate for the local appliance's IP is exported with X509ContentType.Cert,
            // which holds the public certificate only, and sent as Base64 text.
            var certificate = _parts.SecurityProvider.GetCertificate(Local.Ip);
            return new DtoJoinSettings { Certificate = Convert.ToBase64String(certificate.Export(X509ContentType.Cert)) };
        }

        /// <summary>
        /// A token of the service user, with which the partner node may call this node.
        /// </summary>
        public Task<DtoJoinPartnerToken> GetJoinPartnerTokenAsync(DtoGetJoinPartnerToken partnerData)
        {
            // The token is signed with the security provider's certificate for the partner's IP.
            // It carries the configured system user name, the GlobalAdministrator role name and
            // the local host name. An empty partnerId resolves to the local appliance, so its own
            // IP is used. The work is synchronous and returned as a completed task.
            var username = PartnerConnectionConfigProvider.Current.SystemUsername;
            var partner = GetAppliance(partnerData.partnerId);
            var token = new TokenGeneratorByCertificate(_parts.SecurityProvider, partner.Ip, username, RoleType.GlobalAdministrator.ToString(), Local.HostName)
                .GenerateToken();
            return Task.FromResult(new DtoJoinPartnerToken { Token = token, Username = username });
        }

        /// <summary>
        /// Whether the node may join this one: configured, licensed and of the same version; with
        /// what it brings.
        /// </summary>
        public async Task<DtoApplianceCompability> CheckCompatibiltyAsync(string nodeId, DtoApplianceCredentials credentials, ICommandContext context)
        {
            var appliance = GetAppliance(nodeId);
            // Checks run in order and the first that fails decides: not configured, then not
            // licensed, then a Version different from the local one, else Ok. The licence is only
            // asked for when the service is configured. Example: a configured, licensed node of
            // another version gives VersionMismatch. An empty nodeId picks the local appliance,
            // which matches its own version.
            var result = !appliance.IsServiceConfigured ? DtoApplianceRequestEnum.NotConfigured
                : !await appliance.IsLicensedAsync() ? DtoApplianceRequestEnum.NotLicensed
                : appliance.Version != Local.Version ? DtoApplianceRequestEnum.VersionMismatch
                : DtoApplianceRequestEnum.Ok;
            // The counts are gathered whatever the result, with each call awaited in turn. Raw
            // capacity is the sum of SizeBytes over the node's physical disks, and pools and
            // volumes are counted.
            return new DtoApplianceCompability
            {
                Result = result,
                NodeName = appliance.HostName,
                ApplianceVersion = appliance.ApplianceVersion,
                RawCapacityBytes = (await appliance.GetPhysicalDiskAsync(nodeId, context)).Sum(p => p.SizeBytes),
                PoolsCount = (await appliance.GetStoragePoolsAsync(context)).Count,
                VolumesCount = (await appliance.GetStorageVolumesAsync(context)).Count
            };
        }

        /// <summary>
        /// Each node is refreshed in turn with UpdateInfoAsync(true), and a failure is recorded as
        /// the id, a colon and the exception message, without stopping the others. Example: ids n1
        /// and n9, where n9 is unknown, refresh n1 and record the not-found message for n9, giving
        /// Failure. An empty id list gives Success with no messages.
        /// </summary>
        public async Task<DtoFixConnectivityInfo> FixConnectivityAsync(DtoFixConnectivityData connectivityData, ICommandContext context)
        {
            var messages = new List<string>();
            foreach (var nodeId in connectivityData.NodeIds)
            {
                try
                {
                    await GetAppliance(nodeId).UpdateInfoAsync(true, context);
                }
                catch (Exception ex)
                {
                    messages.Add($"{nodeId}: {ex.Message}");
                }
            }
            return new DtoFixConnectivityInfo { Result = messages.Any() ? DtoFixConnectivityResult.Failure : DtoFixConnectivityResult.Success, Messages = messages };
        }

        /// <summary>
        /// A join request from another node is handed to the storage manager to accept under the
        /// given node id.
        /// </summary>
        public Task<DtoAddAppliance> JoinApplianceRequestAsync(string nodeId, DtoAddAppliance appliance, ICommandContext context)
            => Storage.AcceptStorageApplianceAsync(nodeId, appliance, context);

        /// <summary>
        /// FailedMessages is always empty here; only the IPs returned by the storage manager are
        /// reported.
        /// </summary>
        public async Task<DtoAddApplianceInfo> AddStorageApplianceAsync(DtoApplianceCredentials appliance, ICommandContext context)
            => new DtoAddApplianceInfo { AddedApplianceIps = await Storage.AddStorageApplianceAsync(appliance, context), FailedMessages = new List<string>() };

        /// <summary>
        /// The appliance comes from ApplianceId, with an empty id meaning the local appliance;
        /// Complete follows once the delete finishes.
        /// </summary>
        public async Task<DtoOperationResult> DeleteStorageApplianceAsync(DtoDeleteAppliance deleteAppliance, ICommandContext context)
        {
            await GetAppliance(deleteAppliance.ApplianceId).DeleteApplianceAsync(deleteAppliance, context);
            return DtoOperationResult.Complete();
        }

        /// <summary>
        /// Appliances are refreshed one at a time; if one throws, the loop stops and the rest keep
        /// their old data.
        /// </summary>
        public async Task UpdateStorageDataAsync(UpdateDataConfig updateDataConfig, ICommandContext context)
        {
            foreach (var appliance in Appliances.Values)
                await appliance.UpdateInfoAsync(true, context);
        }

        #endregion

        #region Network

        /// <summary>
        /// Storage network listing and management adapter reads take no command context.
        /// </summary>
        public Task<IEnumerable<DtoNodeNetwork>> GetStorageNetwork(string hostId) => _parts.VSAManagement.GetStorageNetwork(hostId);

        /// <summary>
        /// Each RDMA result is mapped to its DTO, and the list is materialised before returning.
        /// </summary>
        public async Task<IEnumerable<DtoRdmaSupportInfo>> GetRdmaSupportAsync(string nodeId)
            => (await Storage.NetworkManagementService.GetRdmaSupportAsync(nodeId)).Select(p => Mapper.Map<DtoRdmaSupportInfo>(p)).ToList();

        public Task<DtoNetworkAdapter> GetManagementAdapter() => Storage.NetworkManagementService.GetManagementAdapter();

        /// <summary>
        /// Adapter settings are mapped to the storage library's NodesNetworkAdapterSettings before
        /// the call.
        /// </summary>
        public Task UpdateNodesNetworkAdapterSettingsAsync(DtoNodesNetworkAdapterSettings settings, ICommandContext context)
            => Storage.NetworkManagementService.ChangeNodesNetworkAdapterSettingsAsync(Mapper.Map<global::LanroLia.Storage.Management.NetworkManagement.NodesNetworkAdapterSettings>(settings), context);

        public void ChangeHostNetworkSettings(string newHostName, ICommandContext context)
            => Storage.NetworkManagementService.ChangeHostNetworkSettings(newHostName, context);

        /// <summary>
        /// A new validator is built for every call from a connection validator made for the given
        /// type and context, the storage manager, an appliance lookup and the VSA management part.
        /// The lookup uses the dictionary indexer, so an unknown id throws KeyNotFoundException
        /// instead of the ArgumentException of GetAppliance.
        /// </summary>
        private HaNetworkValidator CreateHaNetworkValidator(ConnectionValidatorType validatorType, ICommandContext context)
            => new HaNetworkValidator(_parts.HaNetworkValidatorsFactory.Create(validatorType, context), Storage,
                id => Storage.StorageAppliances[id], _parts.VSAManagement);

        // The DTO flags name the checks to run; ConnectionValidatorType names the ones to skip.
        private static ConnectionValidatorType ToValidatorType(DtoConnectionValidationType type)
            => (type.HasFlag(DtoConnectionValidationType.IpDuplicate) ? ConnectionValidatorType.AllAvailable : ConnectionValidatorType.IgnoreDuplicates)
               | (type.HasFlag(DtoConnectionValidationType.Bandwidth) ? ConnectionValidatorType.AllAvailable : ConnectionValidatorType.IgnoreBandwidth);

        /// <summary>
        /// The validators work synchronously, so each network call is run on the thread pool with
        /// Task.Run. All of them use AllAvailable except ValidateLocalNodeNetworkAsync.
        /// </summary>
        public Task<IEnumerable<DtoNetworkValidationResult>> ValidateNetworkConfigAsync(DtoHaNetworksConfig networksConfig, ICommandContext context)
            => Task.Run(() => CreateHaNetworkValidator(ConnectionValidatorType.AllAvailable, context).Validate(networksConfig, context));

        public Task<DtoNetworkValidationPreparingResult> PrepareLocalNetworksAsync(DtoHaNetworksConfig networksConfig, ICommandContext context)
            => Task.Run(() => CreateHaNetworkValidator(ConnectionValidatorType.AllAvailable, context).PrepareLocalNetworks(networksConfig, context));

        /// <summary>
        /// The flags are converted by ToValidatorType. Both IpDuplicate and Bandwidth set give
        /// AllAvailable, and neither gives IgnoreDuplicates combined with IgnoreBandwidth. Only
        /// IpDuplicate gives AllAvailable combined with IgnoreBandwidth.
        /// </summary>
        public Task<IEnumerable<DtoNetworkValidationResult>> ValidateLocalNodeNetworkAsync(DtoHaNetworksValidationConfig networksConfig, ICommandContext context)
            => Task.Run(() => CreateHaNetworkValidator(ToValidatorType(networksConfig.ValidationType), context).ValidateLocalNode(networksConfig, context));

        public Task RollbackLocalNetworkAsync(IEnumerable<DtoTransaction> transactions, ICommandContext context)
            => Task.Run(() => CreateHaNetworkValidator(ConnectionValidatorType.AllAvailable, context).RollbackLocalNetworks(transactions, context));

        #endregion

        #region Services

        /// <summary>
        /// An empty id lists all services; any other id gives a list of one element, the result of
        /// the lookup by id. Both are computed synchronously.
        /// </summary>
        public Task<List<DtoSystemService>> GetSystemServices(string serviceId)
            => Task.FromResult(string.IsNullOrEmpty(serviceId)
                ? _parts.ServiceManager.GetSystemServices()
                : new List<DtoSystemService> { _parts.ServiceManager.GetSystemServicesById(serviceId) });

        /// <summary>
        /// Changes a service's state by id and command text through ServiceManager.
        /// </summary>
        public DtoOperationResult ChangeServiceState(string idService, string command, ICommandContext cmdContext)
            => _parts.ServiceManager.ChangeServiceState(idService, command);

        #endregion

        #region Users and access

        /// <summary>
        /// Each user command reads UserController, which builds a new controller from the factory
        /// on every access, so consecutive calls do not share one controller.
        /// </summary>
        public Task<DtoUserNodeIdentity> CreateUserAsync(DtoUserCreationContext creationContext, ICommandContext commandContext)
            => _parts.UserController.CreateUserAsync(creationContext, commandContext);

        public Task<DtoUserNodeIdentity> CreatePrivilegedUserAsync(DtoPrivilegedUserCreationContext creationContext, ICommandContext commandContext)
            => _parts.UserController.CreatePrivilegedUserAsync(creationContext, commandContext);

        public Task RemoveUsersAsync(IEnumerable<DtoUserNodeIdentity> users, ICommandContext context)
            => _parts.UserController.RemoveUsersAsync(users, context);

        public Task EditUserAsync(DtoUserEditContext editContext, ICommandContext commandContext)
            => _parts.UserController.EditUserAsync(editContext, commandContext);

        public Task EditPrivilegedUserAsync(DtoPrivilegedUserEditContext editContext, ICommandContext commandContext)
            => _parts.UserController.EditPrivilegedUserAsync(editContext, commandContext);

        /// <summary>
        /// Listing and access-data reads take a node id and go to the controller built for this
        /// call.
        /// </summary>
        public Task<IEnumerable<DtoUserNode>> GetUsersAsync(string nodeId, ICommandContext context)
            => _parts.UserController.GetUsersAsync(nodeId, context);

        public Task<IEnumerable<DtoUserAccessData>> GetUsersAccessDataAsync(string nodeId, ICommandContext context)
            => _parts.UserController.GetUsersAccessDataAsync(nodeId, context);

        public Task<DtoUserAccessData> GetUserAccessData(DtoUserNodeIdentity userIdentity, ICommandContext context)
            => _parts.UserController.GetUserAccessDataAsync(userIdentity, context);

        public IEnumerable<IAccessGroup> GetGroups() => _parts.UserController.GetGroups();

        public void RegisterUser(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds)
            => _parts.UserController.RegisterUser(userName, originSystem, roleNames, groupsIds);

        /// <summary>
        /// Unregistering goes to the access control manager directly, not through a user
        /// controller.
        /// </summary>
        public void UnregisterUser(IUserIdentity user) => _parts.AccessControlManager.UnregisterUser(user);

        public Task ChangeUserRolesAsync(DtoUserAccessEditContext editContext, ICommandContext commandContext)
            => _parts.UserController.ChangeUserRolesAsync(editContext, commandContext);

        public void CreateGroup(DtoGroupCreationContext creationContext, ICommandContext commandContext)
            => _parts.UserController.CreateGroup(creationContext, commandContext);

        public void EditGroup(GroupEditContext editContext, ICommandContext commandContext)
            => _parts.UserController.EditGroup(editContext, commandContext);

        public void RemoveGroups(IEnumerable<DtoGroupIdentity> groups, ICommandContext commandContext)
            => _parts.UserController.RemoveGroups(groups, commandContext);

        public Task<IEnumerable<AccessRole>> GetRolesAsync(ICommandContext context) => _parts.UserController.GetRolesAsync(context);

        public IEnumerable<Permissions> GetPermissions() => _parts.UserController.GetPermissions();

        /// <summary>
        /// The identity is mapped to DtoUserNodeIdentity before the role check.
        /// </summary>
        public Task<bool> UserContainsAnyRole(IUserIdentity user, IEnumerable<RoleType> roles)
            => _parts.UserController.UserContainsAnyRole(Mapper.Map<DtoUserNodeIdentity>(user), roles);

        public Task ChangeUserSshConfigAsync(DtoSetUserSshParams userSshParams, ICommandContext context)
            => _parts.UserEnvironmentController.ChangeUserSshConfigAsync(userSshParams, context);

        #endregion

        #region File shares

        /// <summary>
        /// File share commands are synchronous forwards to the one FileSharesManager, except the
        /// two create calls.
        /// </summary>
        public IEnumerable<DtoUserInfoSMB> GetAvailableUsersSMB(string nodeId, ICommandContext context) => _parts.FileSharesManager.GetAvailableUsersSMB(nodeId, context);

        public DtoFileShareDefaults GetFileSharesDefaults(string nodeId, ICommandContext context) => _parts.FileSharesManager.GetFileShareDefaults(nodeId, context);

        public IEnumerable<DtoFileShareInfo> GetFileShares(string nodeId, ICommandContext context) => _parts.FileSharesManager.GetFileShares(nodeId, context);

        public DtoFileShareInfoSMB GetFileShareSMB(string nodeId, string shareId, ICommandContext context) => _parts.FileSharesManager.GetFileShareSMB(nodeId, shareId, context);

        public DtoFileShareInfoNFS GetFileShareNFS(string nodeId, string shareId, ICommandContext context) => _parts.FileSharesManager.GetFileShareNFS(nodeId, shareId, context);

        /// <summary>
        /// Creation runs the synchronous manager call on the thread pool so the command can return
        /// a Task.
        /// </summary>
        public Task<DtoFileShareInfoSMB> CreateFileShareSMBAsync(DtoFileShareCreateParamsSMB pars, ICommandContext context)
            => Task.Run(() => _parts.FileSharesManager.CreateFileShareSMB(pars, context));

        public Task<DtoFileShareInfoNFS> CreateFileShareNfsAsync(DtoFileShareCreateParamsNFS pars, ICommandContext context)
            => Task.Run(() => _parts.FileSharesManager.CreateFileShareNFS(pars, context));

        /// <summary>
        /// Updates, removal and reservations stay synchronous and run on the caller's thread.
        /// </summary>
        public DtoFileShareInfoSMB UpdateFileShareSMB(DtoFileShareUpdateParamsSMB pars, ICommandContext context) => _parts.FileSharesManager.UpdateFileShareSMB(pars, context);

        public DtoFileShareInfoNFS UpdateFileShareNFS(DtoFileShareUpdateParamsNFS pars, ICommandContext context) => _parts.FileSharesManager.UpdateFileShareNFS(pars, context);

        public void RemoveFileShare(DtoFileShareDeleteParams pars, ICommandContext context) => _parts.FileSharesManager.RemoveFileShare(pars, context);

        public DtoFileShareReservationInfo ReservateFileShare(DtoFileShareReservationParams pars, ICommandContext context) => _parts.FileSharesManager.ReservateFileShare(pars, context);

        public bool HasFileShareReservationsSMB(string nodeId, ICommandContext context) => _parts.FileSharesManager.HasFileShareReservationsSMB(nodeId, context);

        public bool HasFileShareReservationsNFS(string nodeId, ICommandContext context) => _parts.FileSharesManager.HasFileShareReservationsNFS(nodeId, context);

        public void RemoveFileShareReservation(DtoFileShareReservationDeleteParams pars, ICommandContext context) => _parts.FileSharesManager.RemoveFileShareReservation(pars, context);

        #endregion

        #region VTL

        /// <summary>
        /// VTL commands map each plugin DTO to the storage library type of the same name. That type
        /// is written out in full because the short names refer to the plugin DTOs. The listing
        /// returns the service's devices as they come.
        /// </summary>
        public Task<List<DtoStorageVTLDevice>> GetVTLDevicesAsync(string nodeId, ICommandContext context)
            => _parts.VTLDevicesManagementService.GetVTLDevicesAsync(nodeId, context);

        public Task CreateVTLDeviceAsync(DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context)
            => _parts.VTLDevicesManagementService.CreateVTLDeviceAsync(Mapper.Map<LanroLia.Storage.Management.DTO.VTL.DtoCreateVTLDeviceParams>(createVTLDeviceParams), context);

        public Task AddVtlTapeAsync(string vtlId, string nodeId, DtoAddVTLTapeParams addVTLTapeParams, ICommandContext context)
            => _parts.VTLDevicesManagementService.AddVtlTapeAsync(vtlId, nodeId, Mapper.Map<LanroLia.Storage.Management.DTO.VTL.DtoAddVTLTapeParams>(addVTLTapeParams), context);

        public Task DeleteVTLDeviceAsync(DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context)
            => _parts.VTLDevicesManagementService.DeleteVTLDeviceAsync(Mapper.Map<LanroLia.Storage.Management.DTO.VTL.DtoDeleteVTLDeviceParams>(deleteVTLDeviceParams), context);

        public Task WriteProtectOfTapesAsync(DtoWriteProtectTapeParams writeProtectTapeParams, ICommandContext context)
            => _parts.VTLDevicesManagementService.WriteProtectOfTapesAsync(Mapper.Map<LanroLia.Storage.Management.DTO.VTL.DtoStorageWriteProtectTapeParams>(writeProtectTapeParams), context);

        public Task MoveVTLTapesAsync(DtoMoveVTLTapeParams moveVTLTapeParams, ICommandContext context)
            => _parts.VTLDevicesManagementService.MoveVTLTapesAsync(Mapper.Map<LanroLia.Storage.Management.DTO.VTL.DtoStorageMoveVTLTapeParams>(moveVTLTapeParams), context);

        public Task DeleteVtlTapesAsync(DtoDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context)
            => _parts.VTLDevicesManagementService.DeleteVtlTapesAsync(Mapper.Map<LanroLia.Storage.Management.DTO.VTL.DtoStorageDeleteVtlTapesParams>(deleteVtlTapesParams), context);

        #endregion

        #region Configuration, tasks, events

        /// <summary>
        /// Configuration export and import go to ApplianceConfigurationManager, and the import runs
        /// synchronously.
        /// </summary>
        public Task<DtoStorageConfiguration> GetApplianceConfiguration(ICommandContext commandContext)
            => _parts.ApplianceConfigurationManager.GetApplianceConfiguration(commandContext);

        public DtoApplainceConfigurationResponse ImportApplianceConfiguration(DtoStorageConfiguration configuration, ICommandContext commandContext)
            => _parts.ApplianceConfigurationManager.ImportApplianceConfiguration(configuration, commandContext);

        /// <summary>
        /// The await is needed because Task&lt;T&gt; is not covariant: the controller's
        /// IEnumerable&lt;VsaTask&gt; becomes IEnumerable&lt;DtoTask&gt; only after awaiting,
        /// through IEnumerable's covariance.
        /// </summary>
        public async Task<IEnumerable<DtoTask>> GetTasksAsync(DtoPaginationParams pagination, string nodeId, ICommandContext context)
            => await _parts.TaskController.GetTasksAsync(pagination, nodeId, context);

        /// <summary>
        /// Looked up synchronously and wrapped in a completed task.
        /// </summary>
        public Task<DtoTask> GetTask(string taskId) => Task.FromResult(_parts.TaskController.GetTask(taskId));

        public bool CancelTask(string taskId) => _parts.TaskController.CancelTask(taskId);

        /// <summary>
        /// Events are read from the process-wide EventLog singleton.
        /// </summary>
        public Task<DtoCollectionPage<VsaEventLog>> GetEvents(DtoPaginationParams pagination, string nodeId, ICommandContext context)
            => Singleton<LanroLia.Platform.Plugin.VSAManagement.EventLog.EventLog>.Instance.GetEvents(pagination, nodeId, context);

        /// <summary>
        /// Writes the entry with the source enum's name as source, the fixed ExternalEvent code and
        /// null for the third argument. Severity is matched to ELogEventSeverity by name, ignoring
        /// case, so a severity whose name has no counterpart makes Enum.Parse throw
        /// ArgumentException.
        /// </summary>
        public void CreateEvent(DtoEventCreateParams eventCreateParams)
            => Singleton<LanroLia.Platform.Plugin.VSAManagement.EventLog.EventLog>.Instance.WriteEntry(
                eventCreateParams.Source.ToString(), EEventCode.ExternalEvent, null,
                Enum.Parse<ELogEventSeverity>(eventCreateParams.Severity.ToString(), true),
                eventCreateParams.EntityName, eventCreateParams.Description);

        #endregion

        #region vCenter plugin

        /// <summary>
        /// vCenter plugin commands are forwarded unchanged to the VCenterPluginManager.
        /// </summary>
        public Task<DtoDatastore> CheckDiskAssociatedVmfsStorageAsync(string nodeId, string volumeId, DtoPluginUISession session, ICommandContext context)
            => _parts.VCenterPluginManager.CheckDiskAssociatedVmfsStorageAsync(nodeId, volumeId, session, context);

        public Task<DtoDatastoreCreateValidation> ValidateVmfsStorageCreationConditionsAsync(DtoValidateVMFSStorageNodeParams par, ICommandContext context)
            => _parts.VCenterPluginManager.ValidateVmfsStorageCreationConditionsAsync(par, context);

        public Task<DtoOperationResult> CreateVmfsDatastoreAsync(string virtualDiskTaskId, DtoDatastoreCreateParams datastoreParams, ICommandContext context)
            => _parts.VCenterPluginManager.CreateVmfsDatastoreAsync(virtualDiskTaskId, datastoreParams, context);

        public Task NotifyApplianceChangesAsync(string changesTaskId, DtoApplianceChanges changes, ICommandContext context)
            => _parts.VCenterPluginManager.NotifyApplianceChangesAsync(changesTaskId, changes, context);

        public Task<DtoVCenterUserResponse> GetDefaultVCenterUserAsync(ICommandContext context) => _parts.VCenterPluginManager.GetDefaultVCenterUserAsync(context);

        public Task<DtoVCenterPluginResponse> ChangeDefaultVCenterUserAsync(DtoVCenterUser user, ICommandContext context)
            => _parts.VCenterPluginManager.ChangeDefaultVCenterUserAsync(user, context);

        public Task<DtoVCenterPluginIntegrationInfo> GetPluginInfoAsync(ICommandContext context) => _parts.VCenterPluginManager.GetPluginInfoAsync(context);

        /// <summary>
        /// Datastore rescan takes the plugin UI session and the plugin task context along with the
        /// command context.
        /// </summary>
        public Task<DtoOperationResult> RescanDatastoreAsync(DtoPluginUISession pluginSession, DtoPluginTaskContext pluginContext, ICommandContext context)
            => _parts.VCenterPluginManager.RescanDatastoreAsync(pluginSession, pluginContext, context);

        public Task<DtoVCenterPluginIntegrationInfo> TryGetExternalPluginInfoAsync(string endpoint, DtoAttemptParams pars, ICommandContext context)
            => _parts.VCenterPluginManager.TryGetExternalPluginInfoAsync(endpoint, pars, context);

        public Task<DtoVCenterPluginIntegrationInfo> TryGetPluginInfoAsync(DtoAttemptParams pars, ICommandContext context)
            => _parts.VCenterPluginManager.TryGetPluginInfoAsync(pars, context);

        public Task<DtoVCenterPluginIntegrationInfo> TryGetPluginInfoFastAsync(ICommandContext context) => _parts.VCenterPluginManager.TryGetPluginInfoFastAsync(context);

        #endregion
    }
}
