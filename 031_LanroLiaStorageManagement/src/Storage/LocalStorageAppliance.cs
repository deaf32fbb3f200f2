/*
 * Serves the storage-appliance contract for the node this process runs on by passing each call to
 * a host-side collaborator and shaping the answer. Most query methods first await
 * _hostStorage.UpdateStorageInfoAsync, so the disk, pool and volume collections they then read are
 * current, and they write this node's Id or HostName onto the items. The engine properties (Iscsi,
 * Vtl, NvmfStorage, Locks, Network, DiskRecords, Appliances) are assigned after construction and
 * start out null. Of these, Iscsi, Vtl, NvmfStorage, Locks and Network are reached through private
 * getters that throw the EngineNotAttached error until they are filled, while DiskRecords and
 * Appliances are used directly. HA creation calls check the HA licence flag first, then resolve
 * journal folders, and only then hand off to the iSCSI engine.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.DistributedLock;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using LanroLia.Storage.Management.HostComponent;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage.HardenedRepositoryStorageProfileConfiguration;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using MiveRel.Service.Client.Common.Types;

namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// The appliance this service runs on: its licence from the licence service, its physical disks, pools and
    /// volumes from the host storage, iSCSI/HA virtual disks and VTL from the storage service engine and NVMe-oF
    /// from the SPDK engine (both set by the entry), locks from the lock service the entry sets, missing-LUN alerts
    /// from its alerts provider, the node network from the network manager the VSA plugin attaches; a call whose
    /// engine is not attached fails with EngineNotAttached.
    /// </summary>
    internal class LocalStorageAppliance : IStorageAppliance
    {
        /// <summary>
        /// Message of the InvalidOperationException built by NotAttached. Each private engine
        /// getter throws it, and so do RemoveStorageNode, AddStorageApplianceAsync and
        /// ChangeSshServiceStateAsync, which this appliance does not serve at all.
        /// </summary>
        private const string EngineNotAttached = "This operation is served by an engine that is not attached to the local storage appliance.";

        private readonly IHostStorage _hostStorage;
        private readonly IHostComponent _hostComponent;
        private readonly IHostSettingsProvider _hostSettingsProvider;
        private readonly IHardenedRepositoryStorageProfileConfigurator _hardenedRepositoryConfigurator;
        /// <summary>
        /// Per-instance missing-LUN alert state. GetVirtualVolumes(true, ...) feeds it the combined
        /// volume list, and GetAlerts reads it back afterwards, so both calls must go to the same
        /// instance.
        /// </summary>
        private readonly Alerts.MissingAlertsProvider _alerts = new Alerts.MissingAlertsProvider();

        /// <summary>
        /// Takes only the host-side collaborators and the licence service. The engine properties
        /// below stay null until the entry assigns them, so any call that needs an engine before
        /// that throws the not-attached error.
        /// </summary>
        public LocalStorageAppliance(string id, IHostStorage hostStorage, IHostComponent hostComponent, IHostSettingsProvider hostSettingsProvider,
            ILicenseService licenseService, IHardenedRepositoryStorageProfileConfigurator hardenedRepositoryConfigurator)
        {
            Id = id;
            _hostStorage = hostStorage;
            _hostComponent = hostComponent;
            _hostSettingsProvider = hostSettingsProvider;
            LicenseService = licenseService;
            _hardenedRepositoryConfigurator = hardenedRepositoryConfigurator;
        }

        public string Id { get; }
        /// <summary>
        /// Ip and HostName go through the settings provider on every access and are not stored, so
        /// each result uses whatever the provider reports at that moment.
        /// </summary>
        public string Ip => _hostSettingsProvider.GetHostIpAddress();
        public string HostName => _hostSettingsProvider.GetHostname();
        public bool IsLocal => true;
        public bool NeedReboot => _hostStorage.NeedReboot;
        public string Version => _hostSettingsProvider.Version;
        /// <summary>
        /// Version and ApplianceVersion report the same host settings value.
        /// </summary>
        public string ApplianceVersion => _hostSettingsProvider.Version;
        public ILicenseService LicenseService { get; }
        /// <summary>
        /// A local appliance always reports itself online and configured, with an empty partner
        /// list. The other nodes of its cluster are reached through Appliances instead.
        /// </summary>
        public ApplianceStatusEnum Status => ApplianceStatusEnum.Online;
        public bool IsServiceConfigured => true;
        public string[] Partners => Array.Empty<string>();
        public event UpdateStorageInfo UpdateStorageInfoEvent;

        /// <summary>
        /// Fetched from the concrete LicenseService on every access, so each licence check below
        /// sees the current licence. The cast requires that the injected licence service be that
        /// class.
        /// </summary>
        private DtoStorageNodeLicense License => ((LicenseService)LicenseService).GetNodeLicense();

        public Task<bool> IsLicensedAsync() => Task.FromResult(!License.LicenseNotInstalled);
        public Task<bool> IsHaLicensedAsync() => Task.FromResult(License.Flags.HaAllowed);
        /// <summary>
        /// NVMe-oF HA needs both the HaAllowed and the SpdkNvmfAllowed flags.
        /// </summary>
        public Task<bool> IsNvmfHaLicensedAsync() => Task.FromResult(License.Flags.HaAllowed && License.Flags.SpdkNvmfAllowed);
        /// <summary>
        /// Splits the comma-separated plugin list and drops empty entries, so "A,,B" gives
        /// ["A","B"]. A null list gives an empty array.
        /// </summary>
        public Task<string[]> GetLicensedPluginsAsync() => Task.FromResult((License.LicensedPlugins ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries));
        /// <summary>
        /// The key is looked up for the operating-system user this process runs as.
        /// </summary>
        public Task<string> GetSshPublicKeyAsync() => _hostComponent.GetSSHPublicKeyAsync(Environment.UserName);
        /// <summary>
        /// The command context is not passed on; activation goes straight to the licence service.
        /// </summary>
        public LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload, ICommandContext context) => LicenseService.ActivateLicense(licenseUpload);
        public Task<DtoStorageNodeLicense> GetLicenseAsync(ICommandContext context) => Task.FromResult(License);

        /// <summary>
        /// The adapters come from the node network, the hardware (memory, CPUs) from the hardware management; the node
        /// information has no SSH part.
        /// </summary>
        public async Task<DtoStorageNode> GetDtoStorageNodeAsync(bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo, ICommandContext context)
        {
            // The licence is always filled in. Adapters and hardware are added only when asked
            // for.
            var node = new DtoStorageNode { Uid = Id, Ip = Ip, NodeName = HostName, License = await GetLicenseAsync(context), IsLocal = IsLocal };
            if (includeNetworkAdapters)
                node.NetworkAdapters = (await GetNodeNetworkAsync()).Adapters.ToArray();
            if (includeHardwareInfo)
            {
                global::HardwareManagement.HardwareInfo hardware = global::HardwareManagement.HardwareManagement.Instance.Hardware;
                // The memory total is cast to long and stored as bytes, and CpuNumber becomes the
                // CPU count.
                node.Hardware = new DtoHardwareInfo { MemorySizeBytes = (long)hardware.Memory.Total, CPU = hardware.Processor.CpuNumber };
            }
            return node;
        }

        public async Task<StorageUsage> GetStorageUsageAsync(ICommandContext context)
        {
            // Refreshes first. Used is the sum of all host volume sizes in bytes, so volumes of
            // 100 and 250 give 350; no other field is set.
            await _hostStorage.UpdateStorageInfoAsync();
            return new StorageUsage { Used = _hostStorage.Volumes.Sum(v => v.SizeBytes) };
        }

        public async Task<List<StoragePhysicalDisk>> GetPhysicalDiskAsync(string nodeId, ICommandContext context)
        {
            await _hostStorage.UpdateStorageInfoAsync();
            // Writes this node's name onto each disk before casting it to StoragePhysicalDisk. The
            // nodeId argument does not filter anything.
            return _hostStorage.PhysicalDisks.Select(d => { d.NodeName = HostName; return (StoragePhysicalDisk)d; }).ToList();
        }

        public Task<DtoOperationResult> RescanPhysicalDisksAsync(string nodeId, ICommandContext context) => _hostStorage.RescanPhysicalDisksAsync();

        /// <summary>
        /// Wipes the disks one by one; the first that fails stops the rest.
        /// </summary>
        public async Task<DtoOperationResult> WipeDisksAsync(DtoWipeDisksParams dtoWipeDisksParams, ICommandContext context)
        {
            // Starts as success, so an empty disk list returns success. Otherwise the result
            // returned is that of the last disk tried, which is either the final disk or the first
            // failure.
            var result = new DtoOperationResult(true, string.Empty);
            foreach (DtoDiskIdentity disk in dtoWipeDisksParams.Disks)
            {
                result = await _hostStorage.WipeDiskAsync(disk.DiskName, context);
                if (!result.Successfully)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Deletes the records of disks the node no longer reports (listed offline); a disk it still has is not ready
        /// for that, the first disk that fails stops the rest.
        /// </summary>
        public async Task<DtoOperationResult> DeleteDisksAsync(DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext)
        {
            // Refreshes first, so present holds the serials the node reports right now.
            await _hostStorage.UpdateStorageInfoAsync();
            List<string> present = _hostStorage.PhysicalDisks.Select(d => d.Serial).ToList();
            foreach (DtoDiskIdentity disk in deleteDisksParams.Disks)
            {
                // A return of 0 means no record was removed. The error is then "not ready" when
                // the node still shows a disk with that name, and "not exists" otherwise. Records
                // removed for earlier disks in the list stay removed. Presence is checked by
                // serial, while the message check uses the disk name.
                if (DiskRecords.RemoveMissingDisk(disk.DiskName, present) == 0)
                    return new DtoOperationResult(false, string.Format(_hostStorage.PhysicalDisks.Any(d => d.Name == disk.DiskName)
                        ? Error.ERR_MSG_DISK_NAME_IS_NOT_READY : Error.ERR_MSG_DISK_NAME_IS_NOT_EXISTS, disk.DiskName));
            }
            // Reached only when every listed disk had a record removed, and also when the list is
            // empty.
            return new DtoOperationResult(true, string.Empty);
        }

        public async Task<List<ApplianceStoragePool>> GetStoragePoolsAsync(ICommandContext context)
        {
            await _hostStorage.UpdateStorageInfoAsync();
            return _hostStorage.Pools.Cast<ApplianceStoragePool>().ToList();
        }

        public async Task<List<StorageVolume>> GetStorageVolumesAsync(ICommandContext context)
        {
            await _hostStorage.UpdateStorageInfoAsync();
            // Refreshes first, then writes this node's name onto each volume it returns.
            return _hostStorage.Volumes.Select(v => { v.NodeName = HostName; return v; }).ToList();
        }

        public Task<OperationResult<PoolIdentity, OperationStatusCode>> CreatePoolAsync(CreationPoolParams creationPool, ICommandContext cmdContext) =>
            _hostStorage.CreatePoolAsync(creationPool, cmdContext);
        public Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams, ICommandContext cmdContext) => _hostStorage.EditPoolAsync(editingPoolParams, cmdContext);
        /// <summary>
        /// The command context is not passed to RebuildPoolAsync.
        /// </summary>
        public Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams, ICommandContext context) => _hostStorage.RebuildPoolAsync(rebuildPoolParams);

        public async Task<OperationResult<PoolIdentity, OperationStatusCode>> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext)
        {
            // Only InvalidOperationException, ArgumentException and ShellCommandException become a
            // failed result, with INTERNAL status and the exception message; any other exception
            // propagates. On failure the pool identity is rebuilt from the request's PoolId and
            // this node's Id.
            try
            {
                return new OperationResult<PoolIdentity, OperationStatusCode>(true, await _hostStorage.DeletePoolAsync(deletePoolParams, cmdContext), OperationStatusCode.Success, null);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is LanroLia.Utils.Linux.ShellCommandException)
            {
                return new OperationResult<PoolIdentity, OperationStatusCode>(false, new PoolIdentity(deletePoolParams.PoolId, Id), OperationStatusCode.INTERNAL, ex.Message);
            }
        }

        public Task<DtoOperationResult> CreateStorageVolumeAsync(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext) =>
            _hostStorage.CreateStorageVolumeAsync(createStorageVolumeParams, cmdContext);
        public Task<DtoOperationResult> EditStorageVolumeAsync(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext) =>
            _hostStorage.EditStorageVolumeAsync(editStorageVolumeParams, cmdContext);
        public Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext) =>
            _hostStorage.DeleteStorageVolumeAsync(deleteStorageVolumeParams, cmdContext);

        /// <summary>
        /// The volumes of these ids, with the folders of those mounted.
        /// </summary>
        public async Task<List<DtoVolumeDetails>> GetStorageVolumeInfoAsync(string[] volumeIds, ICommandContext context)
        {
            // Refreshes first. Ids with no matching volume are skipped, so the list can be shorter
            // than volumeIds, and a repeated id still gives one entry per volume.
            await _hostStorage.UpdateStorageInfoAsync();
            var details = new List<DtoVolumeDetails>();
            foreach (StorageVolume v in _hostStorage.Volumes.Where(v => volumeIds.Contains(v.Id)))
                details.Add(new DtoVolumeDetails { NodeId = Id, VolumeId = v.Id, VolumeName = v.VolumeName,
                    Folders = v.MountPoint == null ? null : await _hostStorage.GetStorageVolumesFoldersAsync(v.Id) });
            return details;
        }

        public Task<DtoOperationResult> ConfigureHardenedRepositoryAsync(string mountPoint, string username) =>
            Task.Run(() => _hardenedRepositoryConfigurator.ConfigureHardenedRepositoryStorageProfile(new StoragePoolInfo { MountPoint = mountPoint, OwnerName = username }));

        public async Task UpdateInfoAsync(bool forceSync, ICommandContext context)
        {
            // Refreshes host storage before raising the event, so handlers read fresh data.
            // forceSync is used only as the event argument.
            await _hostStorage.UpdateStorageInfoAsync();
            UpdateStorageInfoEvent?.Invoke(forceSync);
        }

        public Task<DtoStorageVirtualDiskAvailabilityData> GetVirtualDiskAvailabilityDataAsync(ICommandContext context) =>
            Task.FromResult(new DtoStorageVirtualDiskAvailabilityData());
        /// <summary>
        /// This overload never checks for missing LUNs.
        /// </summary>
        public Task<List<StorageVirtualVolume>> GetVirtualVolumes(ICommandContext context) => GetVirtualVolumes(false, context);
        public Task<List<StorageVirtualVolume>> GetVirtualVolumes(bool needCheckMissingLun, ICommandContext context) => Task.Run(() =>
        {
            // Host-side virtual volumes come first. iSCSI volumes are appended only when Iscsi is
            // set, so this method never throws the not-attached error.
            var volumes = _hostStorage.VirtualVolumes.ToList();
            if (Iscsi != null)
            {
                // The engine's storage info is refreshed before VirtualDisks is read. A null
                // context gives the default token, which never cancels.
                Iscsi.MiverelStorage.UpdateStorageInfo(context?.CancelToken ?? default);
                // Each virtual disk adds one entry per replica that sits on this node (ApplianceId
                // == Id). The disk counts as HighlyAvailable when it has more than one replica on
                // any nodes, so a disk with replicas here and on a partner gives one
                // HighlyAvailable entry.
                volumes.AddRange(Iscsi.VirtualDisks.SelectMany(d => d.Appliances.Where(a => a.ApplianceId == Id).Select(a => new StorageVirtualVolume
                {
                    NodeId = Id, NodeName = HostName, Id = a.VirtualDiskId, VolumeName = a.VolumeName, IscsiLun = a.IscsiLun,
                    Capacity = (long)a.SizeBytes, SerialId = a.SerialId, Appliances = d.Appliances,
                    Availability = d.Appliances.Count > 1 ? AvailabilityType.HighlyAvailable : AvailabilityType.Simple
                })));
            }

            // Alerts are built from the combined host and iSCSI list.
            if (needCheckMissingLun)
                _alerts.GenerateMissingLunAlert(volumes);
            return volumes;
        });

        public void RemoveStorageNode(string nodeId, ICommandContext context) => throw NotAttached();
        /// <summary>
        /// ISCSI and Nvmf throw the not-attached error when their engine property is unset, so each
        /// forwarding call below fails that way instead of with a null reference.
        /// </summary>
        public Task<StorageVirtualVolume> CreateSimpleVirtualDiskAsync(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context) =>
            ISCSI.CreateSimpleVirtualDisk(nodeId, createParams, context);
        public void SyncHaDevice(DtoHaSynchronizationParams syncParams, ICommandContext context) => ISCSI.SyncHaDevice(syncParams, context);
        public void MarkSynchronized(DtoHaSynchronizationParams syncParams, ICommandContext context) => ISCSI.MarkSynchronized(syncParams, context);
        public void EditHaSynchronizationPriority(DtoEditHaSyncPriority editParams) => ISCSI.EditHaSynchronizationPriority(editParams);
        public Task CreateSimpleNvmfVirtualDiskAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context) =>
            Nvmf.CreateSimpleNvmfVirtualDiskAsync(creationParams, context);
        public Task CreateHaNvmfVirtualDisk(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context) => Nvmf.CreateHaNvmfVirtualDisk(creationParams, context);
        public Task CreateNvmfHaPartnerDeviceAsync(NvmfHaDeviceCreationParams haDeviceParams, ICommandContext context) => Nvmf.CreateHaPartnerDeviceAsync(haDeviceParams, context);
        public Task RemoveHaNvmfPartnerDeviceAsync(NvmfHaPartnerDeletionParams partnerDeletionParams, ICommandContext context) =>
            Nvmf.RemoveHaNvmfPartnerDeviceAsync(partnerDeletionParams, context);
        public Task SwitchMaintenanceModeAsync(DtoEditMaintenanceMode editParams) => ISCSI.SwitchMaintenanceModeAsync(editParams);

        public async Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addParams, MiverelStorageNodeParam[] targetNodes, StorageVirtualVolume device, ICommandContext context)
        {
            // The HA licence check runs first, so an unlicensed node resolves nothing and sends
            // nothing. The resolved journal path is then written into addParams before the engine
            // call.
            await CheckHaLicenseAsync();
            addParams.SynchronizationJournalPath = await JournalFolderAsync(Id, addParams.SynchronizationJournalVolumeId, addParams.SynchronizationJournalType, context);
            return await ISCSI.AddHaPartnerAsync(addParams, targetNodes, device, context);
        }

        public Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteParams, StorageVirtualVolume virtualDisk, ICommandContext context) =>
            ISCSI.RemoveHaPartnerAsync(deleteParams, virtualDisk, context);

        public async Task CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, List<MiverelStorageNodeParam> targetNodes, ICommandContext context)
        {
            // Same HA licence check as AddHaPartnerAsync, but no journal path is resolved here.
            await CheckHaLicenseAsync();
            await ISCSI.CreateHaVirtualDiskAsync(createParams, targetNodes, context);
        }

        private async Task CheckHaLicenseAsync()
        {
            // Throws InvalidOperationException naming this host when the licence lacks the HA
            // flag.
            if (!await IsHaLicensedAsync())
                throw new InvalidOperationException(string.Format(Error.ERR_MSG_LICENSE_HAVENOT_HA_FLAG, HostName));
        }

        public Task<MiverelOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams deleteParams, ICommandContext context) =>
            ISCSI.DeleteVirtualVolume(nodeId, deleteParams, context);
        public Task<bool> ChangeDiskSizeAsync(VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context) => ISCSI.ChangeDiskSizeAsync(virtualVolumeEditParams, context);
        /// <summary>
        /// Picks the first virtual disk that has a replica whose VirtualDiskId matches, and throws
        /// device-not-found when there is none. This runs on a thread-pool thread, so both that
        /// error and the not-attached error surface only when the task is awaited.
        /// </summary>
        public Task ChangeHaCommunicationChannelsAsync(string virtualVolumeId, IEnumerable<IscsiHaCommunicationChannelsConfig> channelsConfigs, ICommandContext context) => Task.Run(() =>
            ISCSI.MiverelStorage.ChangeHaCommunicationChannels(ISCSI.VirtualDisks.FirstOrDefault(d => d.Appliances.Any(a => a.VirtualDiskId == virtualVolumeId))
                ?? throw new InvalidOperationException(Error.ERR_MSG_DEVICE_NOT_FOUND), channelsConfigs));
        public Task ChangeNvmfHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) =>
            Nvmf.ChangeNvmfHaCommunicationChannelsAsync(haCommunicationChannelsConfig, context);
        public Task ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) =>
            Nvmf.ChangePartnerHaChannelsAsync(haCommunicationChannelsConfig);

        public Task<DtoOperationResult> ChangeAccessRightsAsync(ChangeAccessRightsParams changeAccessRightsParams, ICommandContext context)
        {
            ISCSI.ChangeAccessRightsAsync(changeAccessRightsParams, context);
            return Task.FromResult(new DtoOperationResult(true, string.Empty));
        }
        public Task<DtoOperationResult> ChangeHaSyncStrategyAsync(DtoStorageChangeSyncStrategyParams changeParams, ICommandContext context) => Task.Run(async () =>
        {
            // A null Nodes list is treated as empty. Each node's journal path is resolved on that
            // node's appliance before the strategy change is sent.
            foreach (DtoNodeSyncJournal node in changeParams.Nodes ?? Array.Empty<DtoNodeSyncJournal>())
                node.Path = await JournalFolderAsync(node.NodeId, node.SynchronizationJournalVolumeId, changeParams.NewType, context);
            // Reached only after every path has been resolved. It goes through ISCSI, so it throws
            // the not-attached error when the iSCSI engine is unset.
            ISCSI.MiverelStorage.ChangeHaSyncStrategy(changeParams);
            return new DtoOperationResult(true, string.Empty);
        });

        /// <summary>
        /// The mount folder of the node's volume that keeps an HA synchronization journal (none for a journal in RAM or
        /// when no volume is named); an unknown volume is refused.
        /// </summary>
        private async Task<string> JournalFolderAsync(string nodeId, string volumeId, SynchronizationJournalType type, ICommandContext context)
        {
            // RAM journals and empty volume ids need no folder and give null.
            if (type == SynchronizationJournalType.Ram || string.IsNullOrEmpty(volumeId))
                return null;
            // A null nodeId means this node, and an id missing from Appliances also falls back to
            // this appliance. Appliances must be set before this runs. The volume list comes from
            // the chosen appliance, which may be a partner.
            StorageVolume volume = (await Appliances.GetValueOrDefault(nodeId ?? Id, this).GetStorageVolumesAsync(context)).FirstOrDefault(v => v.Id == volumeId)
                ?? throw new ArgumentException(Error.ERR_MSG_VOLUME_NOT_FOUND);
            // A volume that exists but has no MountPoint is refused with its own error.
            return volume.MountPoint ?? throw new ArgumentException(Error.ERR_MSG_VOLUME_NOT_MOUNT);
        }

        /// <summary>
        /// The local node leaves its cluster: each partner is left out of it as its own removal does.
        /// </summary>
        public async Task DeleteApplianceAsync(DtoDeleteAppliance data, ICommandContext context)
        {
            // ToList snapshots the partners before any call is made. This node's own entry is
            // skipped, and nothing is removed locally here. Partners are called one at a time, and
            // the first failure stops the rest.
            foreach (IStorageAppliance partner in Appliances.Values.Where(a => a.Id != Id).ToList())
                await partner.DeleteApplianceAsync(data, context);
        }

        public Task AddStorageApplianceAsync(DtoApplianceCredentials credentials, ICommandContext context) => throw NotAttached();
        public Task ChangeSshServiceStateAsync(bool serviceState, ICommandContext context) => throw NotAttached();
        public Task<SpdkSettings> GetSpdkSettingsAsync() => Nvmf.GetSpdkSettings();
        public Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings) => Nvmf.ChangeSpdkSettingsAsync(settings);
        public Task PrepareSpdkEnvironmentAsync(ICommandContext context) => Nvmf.PrepareSpdkEnvironmentAsync();
        public async Task<IEnumerable<DtoStorageAlert>> GetAlerts(ICommandContext context)
        {
            // Runs the missing-LUN check first so the provider holds current alerts. The volume
            // list itself is thrown away.
            await GetVirtualVolumes(true, context);
            return await _alerts.GetAlerts(context);
        }

        /// <summary>
        /// Each VTL call goes through VtlService, which throws the not-attached error when Vtl is
        /// unset. This node's Id is passed wherever the service takes one.
        /// </summary>
        public Task<List<DtoStorageVTLDevice>> GetVTLDevices(ICommandContext context) => VtlService.GetVTLDevicesAsync(Id, context);
        public Task AddVtlTapeAsync(string vtlId, DTO.VTL.DtoAddVTLTapeParams addVTLTapeParams, ICommandContext context) => VtlService.AddVtlTapeAsync(vtlId, Id, addVTLTapeParams, context);
        public Task CreateVTLDeviceAsync(DTO.VTL.DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context) => VtlService.CreateVTLDeviceAsync(createVTLDeviceParams, context);
        public Task DeleteVTLDeviceAsync(DTO.VTL.DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context) => VtlService.DeleteVTLDeviceAsync(deleteVTLDeviceParams, context);
        public Task WriteProtectOfTapesAsync(DTO.VTL.DtoStorageWriteProtectTapeParams writeProtectTapeParams, ICommandContext context) => VtlService.WriteProtectOfTapesAsync(writeProtectTapeParams, context);
        public Task MoveVTLTapesAsync(DTO.VTL.DtoStorageMoveVTLTapeParams moveVTLTapeParams, ICommandContext context) => VtlService.MoveVTLTapesAsync(moveVTLTapeParams, context);
        public Task DeleteVtlTapesAsync(DTO.VTL.DtoStorageDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context) => VtlService.DeleteVtlTapesAsync(deleteVtlTapesParams, context);

        private Storage.Services.VTL.IVTLDevicesManagementService VtlService => Vtl ?? throw NotAttached();
        public Task<DtoApplianceConfiguration> GetApplianceConfiguration() => _hostStorage.GetApplianceConfiguration();
        public void ImportApplianceConfiguration(DtoApplianceConfiguration configuration) => _hostStorage.ImportApplianceConfiguration(configuration);
        /// <summary>
        /// The lock service works synchronously, so its result is wrapped in a completed task; the
        /// context is not used.
        /// </summary>
        public Task<LockIdentity> AcquireLockAsync(LockDescriptor lockDescriptor, ICommandContext context = null) => Task.FromResult(LockService.AcquireLock(lockDescriptor));
        public Task ReleaseLockAsync(string lockId, ICommandContext context = null)
        {
            LockService.ReleaseLock(lockId);
            return Task.CompletedTask;
        }
        public Task<IEnumerable<RdmaNodeSupportInfo>> GetRdmaSupportAsync() => NetworkManagement.GetRdmaSupportAsync();
        public Task<NodeNetwork> GetNodeNetworkAsync() => NetworkManagement.GetNodeNetworkAsync();
        public Task<DtoNetworkAdapter> GetManagementAdapter() => NetworkManagement.GetManagementAdapter();
        public Task ChangeNodeNetworkAdapterSettingsAsync(NodeNetworkAdapterSettings settings, ICommandContext context) => NetworkManagement.ChangeNodeNetworkAdapterSettingsAsync(settings, context);
        public void ChangeHostNetwokrSettings(string newHostName, ICommandContext context) => NetworkManagement.ChangeHostNetwokrSettings(newHostName, context);
        public void ChangeAdapterRole(string adapterId, DtoNetworkAdapterRoleType role) => NetworkManagement.ChangeAdapterRole(adapterId, role);

        /// <summary>
        /// The node network, served by the local network manager of the VSA plugin (attached through StorageParts).
        /// </summary>
        internal IApplianceNetworkManagement Network { get; set; }
        private IApplianceNetworkManagement NetworkManagement => Network ?? throw NotAttached();

        /// <summary>
        /// The engines of the storage service (iSCSI and HA devices, VTL) and of NVMe-oF (SPDK), set by the entry.
        /// </summary>
        internal ISCSI.IISCSIManagment Iscsi { get; set; }
        internal Storage.Services.VTL.IVTLDevicesManagementService Vtl { get; set; }
        internal IHostStorage NvmfStorage { get; set; }
        /// <summary>
        /// Lock service used by AcquireLockAsync and ReleaseLockAsync.
        /// </summary>
        internal IDistributedLockService Locks { get; set; }

        /// <summary>
        /// The records of the disks this node has reported, and the appliances of its cluster, set by the entry.
        /// </summary>
        internal DataProviders.DiskPersistProvider DiskRecords { get; set; }
        /// <summary>
        /// The cluster's appliances, keyed by id. JournalFolderAsync picks a node's appliance from
        /// it, and DeleteApplianceAsync treats every entry whose Id differs from this one as a
        /// partner.
        /// </summary>
        internal IReadOnlyDictionary<string, IStorageAppliance> Appliances { get; set; }
        private IDistributedLockService LockService => Locks ?? throw NotAttached();
        private ISCSI.IISCSIManagment ISCSI => Iscsi ?? throw NotAttached();
        private IHostStorage Nvmf => NvmfStorage ?? throw NotAttached();

        /// <summary>
        /// Builds a new exception on each call, so every throw site raises its own instance.
        /// </summary>
        private static InvalidOperationException NotAttached() => new InvalidOperationException(EngineNotAttached);
    }
}
