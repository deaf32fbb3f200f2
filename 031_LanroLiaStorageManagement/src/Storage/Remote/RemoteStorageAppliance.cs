using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.DistributedLock;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.NetworkManagement.RDMA;
using LanroLia.Storage.Management.RemoteClients;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using MiveRel.Service.Client.Common.Types;
using RemoteNodeClient;
using RestAppliance = RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;
using RestLock = RENVITEC.InterfaceProvider.Rest.Api.Models.DistributedLock;

namespace LanroLia.Storage.Management.Storage.Remote
{
    /// <summary>
    /// A partner node of this node, reached through the REST service of its own VSA service with the node-to-node
    /// service user: its node information and version, licence, alerts, locks, disks, pools and volumes, and its removal from
    /// the cluster. The storage of a partner node is changed on that node (and its virtual disks, VTL, network and services
    /// are managed there), so those calls fail with ManagedOnPartner.
    /// </summary>
    internal class RemoteStorageAppliance : IStorageAppliance
    {
        private const string ManagedOnPartner = "The node '{0}' is a partner node: this operation is made on that node.";

        private readonly string _localNodeId;
        private readonly IPartnerClientsCache _clients;
        private readonly IPartnerServiceUserProvider _serviceUser;
        private readonly Action<string> _remove;
        private RENVITEC.InterfaceProvider.Rest.Api.Models.StorageNode _node;
        private string _version;

        public RemoteStorageAppliance(string id, string ip, string localNodeId, IPartnerClientsCache clients, IPartnerServiceUserProvider serviceUser,
            Action<string> remove)
        {
            Id = id;
            Ip = ip;
            _localNodeId = localNodeId;
            _clients = clients;
            _serviceUser = serviceUser;
            _remove = remove;
        }

        public string Id { get; }
        public string Ip { get; }
        public string HostName => _node?.NodeName ?? Ip;
        public bool IsLocal => false;
        public bool NeedReboot => false;
        public string Version => _version;
        public string ApplianceVersion => _version;
        public ILicenseService LicenseService => null;
        public ApplianceStatusEnum Status { get; private set; } = ApplianceStatusEnum.Online;
        public bool IsServiceConfigured => _node != null;
        public string[] Partners => Array.Empty<string>();
        public event UpdateStorageInfo UpdateStorageInfoEvent;

        private async Task<IPartnerNodeClient> GetClientAsync() => _clients.GetPartnerClientOrCreate(Id, await _serviceUser.GetServiceUserAsync());

        /// <summary>
        /// Reads the node information from the partner; the node is offline while it does not answer.
        /// </summary>
        public async Task UpdateInfoAsync(bool forceSync, ICommandContext context)
        {
            try
            {
                var client = await GetClientAsync();
                _node = (await client.GetStorageNodesAsync(Id)).FirstOrDefault(n => n.Id == Id) ?? _node;
                _version = (await client.GetEnvironmentInfoAsync())?.Version;
                Status = ApplianceStatusEnum.Online;
            }
            catch (Exception)
            {
                Status = ApplianceStatusEnum.Offline;
                throw;
            }
            UpdateStorageInfoEvent?.Invoke(forceSync);
        }

        public async Task<DtoStorageNode> GetDtoStorageNodeAsync(bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo, ICommandContext context)
        {
            DtoStorageNodeLicense license;
            try
            {
                license = await GetLicenseAsync(context);
            }
            catch (Exception ex)
            {
                return new DtoStorageNode { Uid = Id, Ip = Ip, NodeName = HostName, IsLocal = false,
                    AvailabilityStatusInfo = new DtoAvailabilityStatusInfo(DtoAvailabilityStatus.GeneralError, ex.Message) };
            }
            return new DtoStorageNode { Uid = Id, Ip = Ip, NodeName = HostName, IsLocal = false, License = license };
        }

        public async Task<DtoStorageNodeLicense> GetLicenseAsync(ICommandContext context)
        {
            await UpdateInfoAsync(false, context);
            return new DtoStorageNodeLicense { LicenseNotInstalled = _node?.LicenceInstalled != true };
        }

        public async Task<bool> IsLicensedAsync() => !(await GetLicenseAsync(null)).LicenseNotInstalled;

        /// <summary>
        /// The partner's licence flags are not told over its REST service: a partner counts as not licensed for them.
        /// </summary>
        public Task<bool> IsHaLicensedAsync() => Task.FromResult(false);
        public Task<bool> IsNvmfHaLicensedAsync() => Task.FromResult(false);
        public Task<string[]> GetLicensedPluginsAsync() => Task.FromResult(Array.Empty<string>());

        public async Task<IEnumerable<DtoStorageAlert>> GetAlerts(ICommandContext context) =>
            (await (await GetClientAsync()).GetAlertsAsync(Id)).Select(a => new DtoStorageAlert
            {
                NodeId = a.NodeId, NodeName = a.NodeName, Entity = Enum.Parse<DtoAlertType>(a.Entity.ToString()), EntityName = a.EntityName, Description = a.Description
            }).ToList();

        public async Task<List<StoragePhysicalDisk>> GetPhysicalDiskAsync(string nodeId, ICommandContext context) =>
            (await (await GetClientAsync()).GetDisksAsync(Id)).Select(d => new StoragePhysicalDisk
            {
                Id = d.Id, Name = d.DiskName, SizeBytes = d.SizeBytes, MediaType = As<MediaType>(d.MediaType), State = As<PhysicalDiskState>(d.State),
                ControllerName = d.ControllerName, BusProtocol = d.BusProtocol, Model = d.Model, Serial = d.Serial, SlotNumber = d.SlotNumber,
                PoolName = d.PoolName, FileSystemType = d.FileSystemType ?? string.Empty, MountPoint = d.MountPoint, Label = d.Label, Path = d.Path,
                Type = d.Type, Origin = d.Origin, Used = d.Used, HardwareRaid = d.HardwareRaid, HotSpare = d.HotSpare, NodeId = Id, NodeName = HostName
            }).ToList();

        public async Task<List<ApplianceStoragePool>> GetStoragePoolsAsync(ICommandContext context) =>
            (await (await GetClientAsync()).GetPoolsAsync(Id)).Select(p => new ApplianceStoragePool
            {
                Id = p.Id, Name = p.PoolName, FriendlyName = p.FriendlyName, Node = Id, PoolType = As<PoolType>(p.PoolType), RawCapacity = p.RawCapacity,
                UsableCapacity = p.UsableCapacity, FreeSpace = p.FreeSpace, NumberOfGroups = p.NumberOfGroups, HasVolumes = p.HasVolumes,
                Disks = (p.Disks ?? new List<string>()).Select(d => new ApplianceStoragePoolDisk { DiskId = d, Name = d }).ToList(),
                HotSpareDisks = (p.HotSpareDisks ?? new List<string>()).Select(d => new ApplianceStoragePoolDisk { DiskId = d, Name = d }).ToList()
            }).ToList();

        public async Task<List<StorageVolume>> GetStorageVolumesAsync(ICommandContext context) =>
            (await (await GetClientAsync()).GetVolumesAsync(Id)).Select(v => new StorageVolume
            {
                NodeId = Id, Node = Id, NodeName = HostName, Id = v.Id, VolumeName = v.VolumeName, State = As<VolumeState>(v.State), Pool = v.Pool,
                SizeBytes = v.UsableCapacityBytes, FreeSpaceBytes = v.FreeSpaceBytes, Type = As<VolumeType>(v.Type), User = v.User,
                HasVirtualDisks = v.HasVirtualDisks, HasShares = v.HasShares, MountPoint = v.MountPoint, IsOldVersion = v.IsOldVersion
            }).ToList();

        public async Task<StorageUsage> GetStorageUsageAsync(ICommandContext context) =>
            new StorageUsage { Used = (await GetStorageVolumesAsync(context)).Sum(v => v.SizeBytes) };

        /// <summary>
        /// The partner's REST models carry the enums of the REST interface: the value of the same name.
        /// </summary>
        private static T As<T>(Enum value) where T : struct, Enum => Enum.TryParse<T>(value.ToString(), out var result) ? result : default;

        public async Task<LockIdentity> AcquireLockAsync(LockDescriptor lockDescriptor, ICommandContext context = null)
        {
            var identity = await (await GetClientAsync()).AcquireLockAsync(new RestLock.LockDescriptor
            {
                SourceKey = lockDescriptor.SourceKey, LockLifeTimeSec = lockDescriptor.LockLifeTimeSec, LockHolderNodeId = lockDescriptor.LockHolderNodeId
            });
            return new LockIdentity { Uid = identity.Uid, NodeId = Id, Descriptor = lockDescriptor };
        }

        public async Task ReleaseLockAsync(string lockId, ICommandContext context = null) => await (await GetClientAsync()).ReleaseLockAsync(lockId);

        /// <summary>
        /// Leaves the partner out of this node's cluster; a mutual removal first asks the partner to leave this node out
        /// (unless forced, a partner that cannot be asked stops the removal).
        /// </summary>
        public async Task DeleteApplianceAsync(DtoDeleteAppliance data, ICommandContext context)
        {
            if (data.MutualRemove)
            {
                try
                {
                    await (await GetClientAsync()).RemoveNodeAsync(new RestAppliance.DeleteAppliance { ApplianceId = _localNodeId, ForceRemove = true });
                }
                catch (Exception) when (data.ForceRemove)
                {
                }
            }
            _remove(Id);
        }

        public override string ToString() => HostName;

        private InvalidOperationException NotServed() => new InvalidOperationException(string.Format(ManagedOnPartner, HostName));

        public Task<string> GetSshPublicKeyAsync() => throw NotServed();
        public LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload, ICommandContext context) => throw NotServed();
        public void RemoveStorageNode(string nodeId, ICommandContext context) => throw NotServed();
        public Task<DtoOperationResult> RescanPhysicalDisksAsync(string nodeId, ICommandContext context) => throw NotServed();
        public Task<DtoOperationResult> WipeDisksAsync(DtoWipeDisksParams dtoWipeDisksParams, ICommandContext context) => throw NotServed();
        public Task<DtoOperationResult> DeleteDisksAsync(DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext) => throw NotServed();
        public Task<OperationResult<PoolIdentity, OperationStatusCode>> CreatePoolAsync(CreationPoolParams creationPool, ICommandContext cmdContext) => throw NotServed();
        public Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams, ICommandContext cmdContext) => throw NotServed();
        public Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams, ICommandContext context) => throw NotServed();
        public Task<OperationResult<PoolIdentity, OperationStatusCode>> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext) => throw NotServed();
        public Task<List<StorageVirtualVolume>> GetVirtualVolumes(ICommandContext context) => throw NotServed();
        public Task<List<StorageVirtualVolume>> GetVirtualVolumes(bool needCheckMissingLun, ICommandContext context) => throw NotServed();
        public Task<StorageVirtualVolume> CreateSimpleVirtualDiskAsync(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context) => throw NotServed();
        public void SyncHaDevice(DtoHaSynchronizationParams syncParams, ICommandContext context) => throw NotServed();
        public void MarkSynchronized(DtoHaSynchronizationParams syncParams, ICommandContext context) => throw NotServed();
        public void EditHaSynchronizationPriority(DtoEditHaSyncPriority editParams) => throw NotServed();
        public Task CreateSimpleNvmfVirtualDiskAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context) => throw NotServed();
        public Task CreateHaNvmfVirtualDisk(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context) => throw NotServed();
        public Task CreateNvmfHaPartnerDeviceAsync(NvmfHaDeviceCreationParams haDeviceParams, ICommandContext context) => throw NotServed();
        public Task RemoveHaNvmfPartnerDeviceAsync(NvmfHaPartnerDeletionParams partnerDeletionParams, ICommandContext context) => throw NotServed();
        public Task SwitchMaintenanceModeAsync(DtoEditMaintenanceMode editParams) => throw NotServed();
        public Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addParams, MiverelStorageNodeParam[] targetNodes, StorageVirtualVolume device, ICommandContext context) => throw NotServed();
        public Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteParams, StorageVirtualVolume virtualDisk, ICommandContext context) => throw NotServed();
        public Task CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, List<MiverelStorageNodeParam> targetNodes, ICommandContext context) => throw NotServed();
        public Task<MiverelOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams deleteParams, ICommandContext context) => throw NotServed();
        public Task<bool> ChangeDiskSizeAsync(VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context) => throw NotServed();
        public Task ChangeHaCommunicationChannelsAsync(string virtualVolumeId, IEnumerable<IscsiHaCommunicationChannelsConfig> channelsConfigs, ICommandContext context) => throw NotServed();
        public Task ChangeNvmfHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) => throw NotServed();
        public Task ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) => throw NotServed();
        public Task<DtoOperationResult> ChangeAccessRightsAsync(ChangeAccessRightsParams changeAccessRightsParams, ICommandContext context) => throw NotServed();
        public Task<DtoOperationResult> ChangeHaSyncStrategyAsync(DtoStorageChangeSyncStrategyParams changeParams, ICommandContext context) => throw NotServed();
        public Task<DtoStorageVirtualDiskAvailabilityData> GetVirtualDiskAvailabilityDataAsync(ICommandContext context) => throw NotServed();
        public Task<DtoOperationResult> CreateStorageVolumeAsync(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext) => throw NotServed();
        public Task<DtoOperationResult> EditStorageVolumeAsync(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext) => throw NotServed();
        public Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext) => throw NotServed();
        public Task<List<DtoVolumeDetails>> GetStorageVolumeInfoAsync(string[] volumeIds, ICommandContext context) => throw NotServed();
        public Task<DtoOperationResult> ConfigureHardenedRepositoryAsync(string mountPoint, string username) => throw NotServed();
        public Task AddStorageApplianceAsync(DtoApplianceCredentials credentials, ICommandContext context) => throw NotServed();
        public Task ChangeSshServiceStateAsync(bool serviceState, ICommandContext context) => throw NotServed();
        public Task<SpdkSettings> GetSpdkSettingsAsync() => throw NotServed();
        public Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings) => throw NotServed();
        public Task PrepareSpdkEnvironmentAsync(ICommandContext context) => throw NotServed();
        public Task<List<DtoStorageVTLDevice>> GetVTLDevices(ICommandContext context) => throw NotServed();
        public Task AddVtlTapeAsync(string vtlId, DTO.VTL.DtoAddVTLTapeParams addVTLTapeParams, ICommandContext context) => throw NotServed();
        public Task CreateVTLDeviceAsync(DTO.VTL.DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context) => throw NotServed();
        public Task DeleteVTLDeviceAsync(DTO.VTL.DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context) => throw NotServed();
        public Task WriteProtectOfTapesAsync(DTO.VTL.DtoStorageWriteProtectTapeParams writeProtectTapeParams, ICommandContext context) => throw NotServed();
        public Task MoveVTLTapesAsync(DTO.VTL.DtoStorageMoveVTLTapeParams moveVTLTapeParams, ICommandContext context) => throw NotServed();
        public Task DeleteVtlTapesAsync(DTO.VTL.DtoStorageDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context) => throw NotServed();
        public Task<DtoApplianceConfiguration> GetApplianceConfiguration() => throw NotServed();
        public void ImportApplianceConfiguration(DtoApplianceConfiguration configuration) => throw NotServed();
        public Task<IEnumerable<RdmaNodeSupportInfo>> GetRdmaSupportAsync() => throw NotServed();
        public Task<NodeNetwork> GetNodeNetworkAsync() => throw NotServed();
        public Task<DtoNetworkAdapter> GetManagementAdapter() => throw NotServed();
        public Task ChangeNodeNetworkAdapterSettingsAsync(NodeNetworkAdapterSettings settings, ICommandContext context) => throw NotServed();
        public void ChangeHostNetwokrSettings(string newHostName, ICommandContext context) => throw NotServed();
        public void ChangeAdapterRole(string adapterId, DtoNetworkAdapterRoleType role) => throw NotServed();
    }
}
