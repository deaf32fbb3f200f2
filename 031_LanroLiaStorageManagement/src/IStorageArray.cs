/*
 * Declares the storage operations one array exposes: queries for disks, pools, volumes and virtual
 * volumes, most scoped by a node id, plus commands that create, edit, rebuild or delete them and
 * manage the license. Initialize receives the configuration, host settings, persistence and an
 * event-writing callback. Pool creation and deletion report a PoolIdentity with an
 * OperationStatusCode, while the other commands return a DtoOperationResult.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage;

namespace LanroLia.Storage.Management
{
    public interface IStorageArray
    {
        void Initialize(IConfigurationRoot configurationRoot, IHostSettingsProvider hostSettingsProvider,
            IPersistStorage persistStorage,
            WriteEvent writeEventAction);

        DtoStorageNode LocalStorageNode { get; }

        DtoStorageNode[] StorageNodes { get; }

        List<StoragePhysicalDisk> GetPhysicalDisks(string nodeId);

        List<ApplianceStoragePool> GetStoragePools(string nodeId);

        List<StorageVolume> GetStorageVolumes(string nodeId);

        List<StorageVirtualVolume> GetVirtualVolumes(string nodeId);

        StoragePoolsAvailableConfigurations GetPoolsAvailableConfigurations(string nodeId);

        /// <summary>
        /// Unlike the node-scoped queries, this and GetStorageUsage take no node id.
        /// </summary>
        DtoStorageVirtualDiskAvailabilityData GetVirtualDiskAvailabilityData();

        StorageUsage GetStorageUsage();

        /// <summary>
        /// Returns the created pool's identity together with a status code rather than a plain
        /// DtoOperationResult.
        /// </summary>
        OperationResult<PoolIdentity, OperationStatusCode> CreatePool(CreationPoolParams creationPoolParams, ICommandContext cmdContext);

        DtoOperationResult EditPool(EditingPoolParams editingPoolParams, ICommandContext cmdContext);

        /// <summary>
        /// Takes no ICommandContext, unlike CreatePool, EditPool and DeletePool.
        /// </summary>
        DtoOperationResult RebuildPool(RebuildPoolParams rebuildPoolParams);

        DtoOperationResult CheckDiskState(string nodeId, string disk, ICommandContext cmdContext);

        OperationResult<PoolIdentity, OperationStatusCode> DeletePool(string nodeId, DeletePoolParams deletePoolParams, ICommandContext cmdContext);


        DtoOperationResult CreateVirtualVolume(string nodeId, CreateStorageParamsModel createStorageParams);

        DtoOperationResult DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParams virtualVolumeDeleteParams);

        DtoOperationResult EditVirtualVolume(string nodeId, VirtualVolumeEditParams virtualVolumeEditParams);

        /// <summary>
        /// License activation and removal take no node id and return their own result types rather
        /// than DtoOperationResult.
        /// </summary>
        LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload);

        LicenseRemoveResult DeleteLicense();

        DtoOperationResult RescanPhysicalDisks(string nodeId);

        DtoOperationResult CreateStorageVolume(CreateStorageVolumeParams createStorageVolumeParams,
            ICommandContext cmdContext);

        DtoOperationResult EditStorageVolume(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext);

        DtoOperationResult DeleteStorageVolume(DeleteStorageVolumeParams deleteStorageVolumeParams,
            ICommandContext cmdContext);

        /// <summary>
        /// Identifies the target by volume id, whereas the IStorageArrayManager counterpart takes a
        /// mount point.
        /// </summary>
        DtoOperationResult ConfigureHardenedRepository(string volumeId, string username);
    }
}
