using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Storage.ISCSI
{
    /// <summary>
    /// iSCSI virtual disk management on the storage service.
    /// </summary>
    internal interface IISCSIManagment
    {
        List<VirtualDisk> VirtualDisks { get; }
        IMiveRelStorage MiverelStorage { get; }

        /// <summary>
        /// Change a virtual disk size.
        /// </summary>
        /// <param name="virtualVolumeEditParams">Virtual volume edit parameters</param>
        /// <returns>Response status</returns>
        Task<bool> ChangeDiskSizeAsync(VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context);

        /// <summary>
        /// Change access rights for virtual volume asynchronously.
        /// </summary>
        /// <param name="changeAccessRightsParams">The parameters for changing access rights.</param>
        /// <param name="context">The command context.</param>
        void ChangeAccessRightsAsync(ChangeAccessRightsParams changeAccessRightsParams, ICommandContext context);

        /// <summary>
        /// Delete a virtual disk
        /// </summary>
        /// <param name="nodeId">The id of the node hosting the virtual disk. "localhost" is used for local host</param>
        /// <param name="deleteParams">Parameters defining the virtual disk to delete.</param>
        /// <returns>Operation result.</returns>
        Task<MiverelOperationResult> DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParams deleteParams, ICommandContext context);

        /// <summary>
        /// Create virtual disk
        /// </summary>
        Task<StorageVirtualVolume> CreateSimpleVirtualDisk(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context);

        /// <summary>
        /// Add HA partner. If Synchronization defined then ISCSI target partner will be started for first synchonization.
        /// </summary>
        /// <param name="addParams">Parameters for cache creation</param>
        Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addParams,
            global::MiveRel.Service.Client.Common.Types.MiverelStorageNodeParam[] targetNodes, 
            StorageVirtualVolume device, ICommandContext context);

        /// <summary>
        /// Mark device as synchronized.
        /// </summary>
        /// <param name="syncParams">Synchronizatioon parameters</param>
        void MarkSynchronized(DtoHaSynchronizationParams syncParams, ICommandContext context);

        /// <summary>
        /// Edit Synchronization priority for CHAP-enabled partner.
        /// </summary>
        /// <param name="editParams">Synchronizatioon parameters</param>
        void EditHaSynchronizationPriority(DtoEditHaSyncPriority editParams);

        /// <summary>
        /// Switch maintenance mode.
        /// </summary>
        /// <param name="editParams">Maintenance mode edit parameters</param>
        Task SwitchMaintenanceModeAsync(DtoEditMaintenanceMode editParams);

        /// <summary>
        /// Synchronize local node.
        /// </summary>
        /// <param name="syncParams">Synchronization parameters for local node. Only partnerId and devicedId properties are used</param>
        void SyncHaDevice(DtoHaSynchronizationParams syncParams, ICommandContext context);

        /// <summary>
        /// Remove a high-availability partner.
        /// </summary>
        /// <param name="deleteParams">High-availability partner removal parameters.</param>
        /// <param name="virtualVolume">The running virtual volume.</param>
        /// <param name="context">The command context.</param>
        Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteParams, StorageVirtualVolume virtualVolume, ICommandContext context);

        /// <summary>
        /// Creates a new high-availability (HA) virtual disk (LUN) on the local node using the specified parameters and target nodes.
        /// Throws an exception if target nodes are not healthy.
        /// Throws an exception if miverel service is not running.
        /// </summary>
        /// <param name="createParams">Virtual Disk creation parameters</param>
        /// <param name="targetNodes">High-Availability nodes information</param>
        /// <param name="context">Command context</param>
        /// <returns>Created virtual disk</returns>
        Task<StorageVirtualVolume> CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, List<global::MiveRel.Service.Client.Common.Types.MiverelStorageNodeParam> targetNodes, ICommandContext context);
    }
}
