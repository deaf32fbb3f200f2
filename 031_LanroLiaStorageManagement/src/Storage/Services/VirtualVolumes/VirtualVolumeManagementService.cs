/*
 * Sends virtual disk requests to a storage appliance chosen by node id, where an empty or null id
 * means the local appliance. The NVMe-oF HA and partner-device calls pass a null id through Run,
 * so they always act on the local appliance. Most mutating calls go through ExecuteCommandAsync,
 * which reports an unknown node or an exception as a failed result. Lookups and sync calls use
 * Appliance instead, so they throw on an unknown node. iSCSI HA creation tasks are registered and
 * completed through the cache LUN manager. Partner node lists are built by NodeParams.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using MiveRel.Service.Client.Common.Types;

namespace LanroLia.Storage.Management.Storage.Services.VirtualVolumes
{
    /// <summary>
    /// Virtual disk requests, each run on the appliance its node id names (the local one when empty); requests
    /// that name no node (HA partner devices, NVMe-oF HA) run on the local appliance, where the partner sends them.
    /// </summary>
    public class VirtualVolumeManagementService : BaseManagmentService, IVirtualVolumeManagementService
    {
        /// <summary>
        /// Keeps the iSCSI HA creation tasks that are registered and completed below.
        /// </summary>
        private readonly ICacheLunManager _cacheLunManager;

        internal VirtualVolumeManagementService(IApplianceProvider applianceProvider, ICacheLunManager cacheLunManager) : base(applianceProvider)
        {
            _cacheLunManager = cacheLunManager;
        }

        /// <summary>
        /// The disks of one node, or of every node when no id is given; grouped by LUN, the disks of one LUN on
        /// several nodes are one entry that lists all their appliances.
        /// </summary>
        public async Task<List<StorageVirtualVolume>> GetVirtualVolumesAsync(string nodeId, bool groupByLun, ICommandContext context)
        {
            // An empty id gathers disks from every appliance, leaving out any that fail. A given
            // id asks only that node.
            IEnumerable<StorageVirtualVolume> volumes = string.IsNullOrEmpty(nodeId)
                ? await new PartnerNodeStorageDataMixerAsync<StorageVirtualVolume>(async a => await a.GetVirtualVolumes(context)).MixDataAsync(Appliances)
                : await Appliance(nodeId).GetVirtualVolumes(context);
            if (!groupByLun)
                return volumes.ToList();
            // The group key is SerialId, or Id when SerialId is empty. The first disk of each
            // group is changed in place and returned. For example, disks with serial S1 on node A
            // (Appliances [A]) and node B (Appliances [B]) become one entry whose Appliances is
            // [A, B].
            return volumes.GroupBy(v => string.IsNullOrEmpty(v.SerialId) ? v.Id : v.SerialId).Select(g =>
            {
                StorageVirtualVolume volume = g.First();
                // The group includes the first disk itself, so its own appliances are kept. A null
                // Appliances list counts as empty.
                volume.Appliances = g.SelectMany(v => v.Appliances ?? new List<VirtualDiskAppliance>()).ToList();
                return volume;
            }).ToList();
        }

        /// <summary>
        /// The creation tasks are kept by the cache LUN manager.
        /// </summary>
        public Task RegisterIscsiHaCreationTask(DtoVirtualVolumeRegisterParams registerParams, ICommandContext context) =>
            _cacheLunManager.RegisterIscsiHaCreationTaskAsync(new RegisterIscsiTaskInfo
            {
                Name = registerParams.Name, Target = registerParams.Target, NodeId = registerParams.NodeId,
                Partners = registerParams.Partners.Select(p => new VirtualVolumePartnerInfo { Ip = p.Ip, Target = p.Target, NodeId = p.NodeId }).ToList()
            }, context);

        /// <summary>
        /// A creation that failed on the partners removes the device made on this node when asked to.
        /// </summary>
        public async Task CompleteIscsiHaCreationTask(DtoVirualVolumeCompletedParams completedParams, ICommandContext context)
        {
            // The task is completed first. The local device is deleted afterwards only if creation
            // failed and DeleteVolume is set. An unknown node then throws instead of returning a
            // result.
            await _cacheLunManager.CompleteIscsiHaCreationTaskAsync(new CompleteIscsiTaskInfo
                { VolumeName = completedParams.VolumeName, VolumeTarget = completedParams.VolumeTarget, NodeId = completedParams.NodeId, IsSuccess = completedParams.IsSuccess }, context);
            if (!completedParams.IsSuccess && completedParams.DeleteVolume)
                await Appliance(completedParams.NodeId).DeleteVirtualVolumeAsync(completedParams.NodeId, new VirtualVolumeDeleteParams { VirtualVolumeName = completedParams.VolumeName }, context);
        }

        /// <summary>
        /// Returns success with an empty message unless the appliance call throws.
        /// </summary>
        public Task<DtoOperationResult> CreateSimpleVirtualVolumeAsync(string nodeId, HAVirtualDiskCreationParams createStorageParams, ICommandContext context) =>
            ExecuteCommandAsync(nodeId, async () => { await GetApplianceById(nodeId).CreateSimpleVirtualDiskAsync(nodeId, createStorageParams, context); return Done(); }, context);

        /// <summary>
        /// A missing NodeConfig gives a null id, so the local appliance is used.
        /// </summary>
        public Task<DtoOperationResult> CreateNvmfVirtualVolumeAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context) =>
            Run(creationParams.NodeConfig?.NodeId, a => a.CreateSimpleNvmfVirtualDiskAsync(creationParams, context), context);

        /// <summary>
        /// A null id always resolves to the local appliance.
        /// </summary>
        public Task<DtoOperationResult> CreateHaNvmfVirtualVolumeAsync(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context) =>
            Run(null, a => a.CreateHaNvmfVirtualDisk(creationParams, context), context);

        public Task<DtoOperationResult> CreateNvmfHaPartnerDeviceAsync(NvmfHaDeviceCreationParams creationParams, ICommandContext context) =>
            Run(null, a => a.CreateNvmfHaPartnerDeviceAsync(creationParams, context), context);

        public Task<DtoOperationResult> RemoveNvmfHaPartnerDeviceAsync(NvmfHaPartnerDeletionParams deletionParams, ICommandContext context) =>
            Run(null, a => a.RemoveHaNvmfPartnerDeviceAsync(deletionParams, context), context);

        public Task PrepareSpdkEnvironmentAsync(ICommandContext context) => LocalAppliance.PrepareSpdkEnvironmentAsync(context);

        /// <summary>
        /// The device is made on the local node with the other nodes of the request as its partners.
        /// </summary>
        public Task<DtoOperationResult> CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, ICommandContext context)
        {
            // Partners are built inside the lambda from the local appliance's id, so the local
            // node is left out of them. An unknown partner node throws in Appliance, and
            // ExecuteCommandAsync turns that into a failed result.
            return Run(null, a => a.CreateHaVirtualDiskAsync(createParams, NodeParams(createParams.Nodes, a.Id).ToList(), context), context);
        }

        /// <summary>
        /// A disk of the storage service (iSCSI) gets its channels there; any other is an NVMe-oF disk.
        /// </summary>
        public async Task<DtoOperationResult> ChangeHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) =>
            (await LocalAppliance.GetVirtualVolumes(context)).Any(v => v.Id == haCommunicationChannelsConfig.VirtualDiskId
                && (v.Type == VirtualVolumeType.MiveRelImageFile || v.Type == VirtualVolumeType.MiveRelHa))
                ? await Run(null, a => a.ChangeHaCommunicationChannelsAsync(haCommunicationChannelsConfig.VirtualDiskId, haCommunicationChannelsConfig.PartnersCommunicationChannels, context), context)
                : await Run(null, a => a.ChangeNvmfHaCommunicationChannelsAsync(haCommunicationChannelsConfig, context), context);

        /// <summary>
        /// Runs on the local appliance.
        /// </summary>
        public Task<DtoOperationResult> ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context) =>
            Run(null, a => a.ChangePartnerHaChannelsAsync(haCommunicationChannelsConfig, context), context);

        /// <summary>
        /// The partners are the nodes of the request other than the disk's own.
        /// </summary>
        public async Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addParams, ICommandContext context)
        {
            // Throws ArgumentException for an unknown node.
            IStorageAppliance appliance = Appliance(addParams.NodeId);
            // The disk must exist on that appliance, otherwise FindDiskAsync throws before
            // AddHaPartnerAsync is called. The appliance's own node is left out of the partners.
            return await appliance.AddHaPartnerAsync(addParams, NodeParams(addParams.Nodes, appliance.Id).ToArray(), await FindDiskAsync(appliance, addParams.DiskId, context), context);
        }

        /// <summary>
        /// Always acts on the local appliance, and the disk must be found there.
        /// </summary>
        public async Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteParams, ICommandContext context) =>
            await LocalAppliance.RemoveHaPartnerAsync(deleteParams, await FindDiskAsync(LocalAppliance, deleteParams.DiskId, context), context);

        public Task<DtoOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams virtualVolumeDeleteParams, ICommandContext context) =>
            ExecuteCommandAsync(nodeId, async () =>
            {
                // The appliance result's success flag and message are copied into the returned
                // result.
                MiverelOperationResult result = await GetApplianceById(nodeId).DeleteVirtualVolumeAsync(nodeId, virtualVolumeDeleteParams, context);
                return new DtoOperationResult(result.Successfully, result.Message);
            }, context);

        /// <summary>
        /// The resize call's return value becomes the success flag, and the message is always
        /// empty.
        /// </summary>
        public Task<DtoOperationResult> EditVirtualVolumeAsync(string nodeId, VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context) =>
            ExecuteCommandAsync(nodeId, async () => new DtoOperationResult(await GetApplianceById(nodeId).ChangeDiskSizeAsync(virtualVolumeEditParams, context), string.Empty), context);

        public Task<DtoOperationResult> ChangeAccessRightsAsync(ChangeAccessRightsParams changeAccessRightsParams, ICommandContext context) =>
            ExecuteCommandAsync(changeAccessRightsParams.NodeId, () => GetApplianceById(changeAccessRightsParams.NodeId).ChangeAccessRightsAsync(changeAccessRightsParams, context), context);

        /// <summary>
        /// This and the three sync methods below throw on an unknown node and let appliance
        /// exceptions reach the caller.
        /// </summary>
        public Task SwitchMaintenanceModeAsync(DtoEditMaintenanceMode editParams) => Appliance(editParams.NodeId).SwitchMaintenanceModeAsync(editParams);

        /// <summary>
        /// Synchronous: nothing is awaited and no result is returned.
        /// </summary>
        public void HaSynchronization(DtoHaSynchronizationParams syncParams, ICommandContext context) => Appliance(syncParams.NodeId).SyncHaDevice(syncParams, context);

        public void MarkAsSynchronization(DtoHaSynchronizationParams syncParams, ICommandContext context) => Appliance(syncParams.NodeId).MarkSynchronized(syncParams, context);

        public void EditHaSynchronizationPriority(DtoEditHaSyncPriority editParams) => Appliance(editParams.NodeId).EditHaSynchronizationPriority(editParams);

        public Task<DtoOperationResult> ChangeHaSyncStrategyAsync(DtoStorageChangeSyncStrategyParams changeParams, ICommandContext context) =>
            ExecuteCommandAsync(changeParams.NodeId, () => GetApplianceById(changeParams.NodeId).ChangeHaSyncStrategyAsync(changeParams, context), context);


        /// <summary>
        /// A null list gives no partners. Each remaining id is resolved through Appliance, which
        /// throws for an unknown node once the sequence is enumerated. For example, nodes [A, B, C]
        /// with own node B give the id, host name and IP of A and C.
        /// </summary>
        private IEnumerable<MiverelStorageNodeParam> NodeParams(IEnumerable<PriorityParamsModel<string>> nodes, string ownNodeId) =>
            (nodes ?? Enumerable.Empty<PriorityParamsModel<string>>()).Where(n => n.Model != ownNodeId).Select(n => Appliance(n.Model))
                .Select(a => new MiverelStorageNodeParam { Id = a.Id, Name = a.HostName, Ip = a.Ip });

        /// <summary>
        /// Returns the first disk whose Id matches. If none matches, it throws ArgumentException
        /// with the device-not-found message.
        /// </summary>
        private static async Task<StorageVirtualVolume> FindDiskAsync(IStorageAppliance appliance, string diskId, ICommandContext context) =>
            (await appliance.GetVirtualVolumes(context)).FirstOrDefault(v => v.Id == diskId) ?? throw new ArgumentException(Error.ERR_MSG_DEVICE_NOT_FOUND);

        /// <summary>
        /// The action receives the appliance for nodeId (the local one when it is null or empty).
        /// It reports success with an empty message unless the action throws.
        /// </summary>
        private Task<DtoOperationResult> Run(string nodeId, Func<IStorageAppliance, Task> action, ICommandContext context) =>
            ExecuteCommandAsync(nodeId, async () => { await action(GetApplianceById(nodeId)); return Done(); }, context);

        /// <summary>
        /// Shared success result with an empty message.
        /// </summary>
        private static DtoOperationResult Done() => new DtoOperationResult(true, string.Empty);
    }
}
