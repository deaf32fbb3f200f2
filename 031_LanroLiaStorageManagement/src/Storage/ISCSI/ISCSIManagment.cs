/*
 * Turns requests about iSCSI and HA virtual volumes into calls on the wrapped MiveRel storage
 * object, which runs each call against one node through Execute. Longer operations are wrapped in
 * Task.Run, while several other members run on the caller's thread. Creating, partnering and
 * removing HA devices end with UpdateStorageInfo so that the storage object's information catches
 * up with the nodes. Created devices are read back and mapped to StorageVirtualVolume by
 * ToVirtualVolume, which takes the node's name from the same storage object.
 */
using System.Threading;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.MiveRel;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Storage.Management.Types;
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Types;
using sylerix;

namespace LanroLia.Storage.Management.Storage.ISCSI
{
    /// <summary>
    /// iSCSI and HA virtual disks on the storage service of the nodes the MiveRel storage knows.
    /// A service failure comes back as the MiveRelClientException the client throws, except where
    /// the member answers with a result.
    /// </summary>
    internal class ISCSIManagment : IISCSIManagment
    {
        /// <summary>
        /// The only state this class holds; it is set once in the constructor and every member
        /// delegates to it.
        /// </summary>
        private readonly MiveRelStorage _miverelStorage;

        /// <summary>
        /// The argument is not checked, so a null storage fails with a NullReferenceException on
        /// the first member used.
        /// </summary>
        public ISCSIManagment(MiveRelStorage miverelStorage)
        {
            _miverelStorage = miverelStorage;
        }

        /// <summary>
        /// Read from the storage object on each access, so it reflects whatever that object last
        /// loaded.
        /// </summary>
        public List<VirtualDisk> VirtualDisks => _miverelStorage.VirtualDisks;
        public IMiveRelStorage MiverelStorage => _miverelStorage;

        /// <summary>
        /// Runs on the thread pool; the bool is whatever ChangeDiskSize returns for the disk id and
        /// the size cast to long.
        /// </summary>
        public Task<bool> ChangeDiskSizeAsync(VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context)
        {
            return Task.Run(() => _miverelStorage.ChangeDiskSize(virtualVolumeEditParams.DiskId, (long)virtualVolumeEditParams.NewSizeBytes));
        }

        /// <summary>
        /// Runs on the calling thread and returns only once the storage object has handled the
        /// change.
        /// </summary>
        public void ChangeAccessRightsAsync(ChangeAccessRightsParams changeAccessRightsParams, ICommandContext context)
        {
            _miverelStorage.ChangeAccessRights(changeAccessRightsParams);
        }

        /// <summary>
        /// The device passed to RemoveStorage carries only the node id and volume name, which is
        /// all this call supplies to identify it.
        /// </summary>
        public Task<MiverelOperationResult> DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParams deleteParams, ICommandContext context)
        {
            return Task.Run(() => _miverelStorage.RemoveStorage(nodeId,
                new SWDevice { NodeId = nodeId, Name = deleteParams.VirtualVolumeName }, true));
        }

        /// <summary>
        /// After creation the device is looked up again on its own node by id, so the result shows
        /// what the node reports; First throws InvalidOperationException if no device has that id.
        /// </summary>
        public Task<StorageVirtualVolume> CreateSimpleVirtualDisk(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context)
        {
            return Task.Run(() =>
            {
                WCDevice device = _miverelStorage.CreateVirtualVolume(nodeId, createParams, null);
                return ToVirtualVolume(device.NodeId, _miverelStorage.Execute(device.NodeId, c => c.Devices.First(d => d.id == device.Id)));
            });
        }

        /// <summary>
        /// Each target node gets an HA device of the same name and size with this node as its
        /// partner; this node then takes it as partner and starts the first full synchronization.
        /// </summary>
        public Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addParams, MiverelStorageNodeParam[] targetNodes,
            StorageVirtualVolume device, ICommandContext context)
        {
            return Task.Run(() =>
            {
                // Setting TargetName to this device's LUN makes each partner created below point
                // back at this exact device.
                MiverelStorageNodeParam local = MiveRelStorage.ToNodeParam(_miverelStorage.GetNode(device.NodeId));
                local.TargetName = device.IscsiLun;
                var journalMode = (SyncJournalMode)addParams.SynchronizationJournalType;
                string journalPath = addParams.SynchronizationJournalPath;
                // Holds only the last target's result; with no target nodes it stays null, no
                // partner or sync is added, and SerialId comes back null.
                swapi.HaDevice haDevice = null;
                foreach (MiverelStorageNodeParam targetNode in targetNodes)
                {
                    // The target's TargetName is replaced by the name of the device just created
                    // there, and it must happen before AddHaPartner, which passes this same object
                    // to the local node.
                    targetNode.TargetName = _miverelStorage.Execute(targetNode, c => c.CreateHaVirtualDisk(device.VolumeName, device.VolumeName,
                        (ulong)device.Capacity, null, (MiverelFailoverType)addParams.FailoverStrategy, journalMode, journalPath,
                        new[] { local })).targetName;
                    // Each target gets its partner link and a full synchronization in turn, so a
                    // failure on a later target leaves earlier targets already partnered.
                    haDevice = _miverelStorage.Execute(device.NodeId, c =>
                    {
                        c.AddHaPartner(device.Id, targetNode, journalMode, journalPath);
                        c.SyncHaDevice(device.Id, swapi.HaSyncType.Full, device.IscsiLun);
                        return (swapi.HaDevice)c.Devices.First(d => d.id == device.Id);
                    });
                }

                // Called once after the loop rather than once per target.
                _miverelStorage.UpdateStorageInfo(CancellationToken.None);
                return new DtoAddPartnerResultInfo { DeviceId = device.Id, SerialId = haDevice?.haSerialId };
            });
        }

        public void MarkSynchronized(DtoHaSynchronizationParams syncParams, ICommandContext context)
        {
            // Runs on the calling thread against the node named in the parameters.
            _miverelStorage.Execute(syncParams.NodeId, c => c.MarkSynchronized(syncParams.DiskId));
        }

        /// <summary>
        /// The priority is the share of the traffic the synchronization gets.
        /// </summary>
        public void EditHaSynchronizationPriority(DtoEditHaSyncPriority editParams)
        {
            // For example, Balanced gives 50, and FasterSynchronization gives 75; any other value
            // throws before any node is contacted.
            uint share = editParams.SyncPriority switch
            {
                MiverelSyncPriority.Balanced => 50,
                MiverelSyncPriority.FasterSynchronization => 75,
                MiverelSyncPriority.FasterClientProcessing => 25,
                _ => throw new ArgumentOutOfRangeException(nameof(editParams.SyncPriority), editParams.SyncPriority, null)
            };
            _miverelStorage.Execute(editParams.NodeId, c => c.SetSyncPriority(editParams.DiskId, share));
        }

        public Task SwitchMaintenanceModeAsync(DtoEditMaintenanceMode editParams)
        {
            // State and Force are passed to the node unchanged.
            return Task.Run(() => _miverelStorage.Execute(editParams.NodeId,
                c => c.SwitchMaintenanceMode(editParams.DiskId, editParams.State, editParams.Force)));
        }

        /// <summary>
        /// The node's device is synchronized fully from its first partner.
        /// </summary>
        public void SyncHaDevice(DtoHaSynchronizationParams syncParams, ICommandContext context)
        {
            _miverelStorage.Execute(syncParams.NodeId, c =>
            {
                // With no partners, FirstOrDefault gives null and the exception is thrown inside
                // the Execute callback, before any synchronization starts.
                swapi.HaPartner partner = c.GetHaPartners(syncParams.DiskId).FirstOrDefault()
                    ?? throw new InvalidOperationException(Error.ERR_MSG_PARTNER_TARGET_NOT_FOUND);
                c.SyncHaDevice(syncParams.DiskId, swapi.HaSyncType.Full, partner.target);
            });
        }

        public Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteParams, StorageVirtualVolume virtualVolume, ICommandContext context)
        {
            return Task.Run(() =>
            {
                // Partners are removed on the volume's own node, not on a node taken from
                // deleteParams.
                _miverelStorage.Execute(virtualVolume.NodeId,
                    c => c.RemoveHaPartners(deleteParams.DiskId, deleteParams.PartnerTargetNames, deleteParams.RemoveData));
                _miverelStorage.UpdateStorageInfo(CancellationToken.None);
            });
        }

        /// <summary>
        /// Every target node must answer before the device is made on the local node.
        /// </summary>
        public Task<StorageVirtualVolume> CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, List<MiverelStorageNodeParam> targetNodes,
            ICommandContext context)
        {
            return Task.Run(() =>
            {
                // The host name read is discarded; the call only proves each target can be
                // reached, and a target that throws stops the method before anything is created.
                foreach (MiverelStorageNodeParam targetNode in targetNodes)
                {
                    _miverelStorage.Execute(targetNode, c => c.HostName);
                }

                // The device is always made on the local node, whatever node the parameters might
                // name.
                SwStorageNode node = _miverelStorage.GetNode(MiveRelStorage.LocalNodeId);
                // A BlockSize of 4096 selects 4096-byte sectors; any other value, including 0,
                // selects 512.
                swapi.HaDevice device = _miverelStorage.Execute(node, c => c.CreateHaVirtualDisk(createParams.Name, createParams.Name,
                    (ulong)createParams.SizeBytes, createParams.Location, (MiverelFailoverType)createParams.FailoverStrategy,
                    (SyncJournalMode)createParams.SynchronizationJournalType, createParams.SynchronizationJournalPath, targetNodes,
                    createParams.BlockSize == 4096 ? swapi.SectorSize.Size4096 : swapi.SectorSize.Size512));
                _miverelStorage.UpdateStorageInfo(CancellationToken.None);
                // The device returned by the create call is mapped directly, without reading it
                // back.
                return ToVirtualVolume(node.Id, device);
            });
        }

        /// <summary>
        /// A device that is neither HA nor image falls back to 512-byte sectors and Simple
        /// availability. An HA device with partnersCount 0 is LimitedAvailability and with 1 or
        /// more is HighlyAvailable. Non-HA devices report failover Heartbeat, HA node type Unknown
        /// and maintenance off, and the serial prefers haSerialId over serialId.
        /// </summary>
        private StorageVirtualVolume ToVirtualVolume(string nodeId, swapi.Device device)
        {
            // Node id and name in the result, and its single appliance entry, come from this
            // lookup rather than from the device.
            SwStorageNode node = _miverelStorage.GetNode(nodeId);
            var ha = device as swapi.HaDevice;
            var img = device as swapi.ImgDevice;
            return new StorageVirtualVolume
            {
                NodeId = node.Id,
                NodeName = node.Name,
                Id = device.id,
                VolumeName = device.name,
                IscsiLun = device.targetName,
                Capacity = (long)MiveRelStorage.SizeOf(device),
                SectorSizeBytes = (int)(ha?.logicalSector ?? img?.logicalSector ?? swapi.SectorSize.Size512),
                SerialId = ha?.haSerialId ?? device.serialId,
                Type = ha != null ? VirtualVolumeType.MiveRelHa : VirtualVolumeType.MiveRelImageFile,
                Availability = ha == null ? AvailabilityType.Simple
                    : ha.partnersCount > 0 ? AvailabilityType.HighlyAvailable : AvailabilityType.LimitedAvailability,
                HaNodeType = ha != null ? (MiverelHaNodeType)ha.nodeType : MiverelHaNodeType.Unknown,
                FailoverType = ha != null ? (MiverelFailoverType)ha.failoverType : MiverelFailoverType.Heartbeat,
                MaintenanceMode = ha != null && ha.maintenanceMode == swapi.HaMnModeStatus.On,
                Appliances = new List<VirtualDiskAppliance>
                {
                    new VirtualDiskAppliance { ApplianceId = node.Id, VirtualDiskId = device.id, IscsiLun = device.targetName, VolumeName = device.name }
                }
            };
        }
    }
}
