/*
 * Declares the manager that fronts the storage arrays. It is initialized with persistence, host
 * settings, an event callback, a license-manager provider and configuration, then exposes nodes,
 * disks, pools, volumes and licensing. Unlike IStorageArray, its pool, storage-volume and
 * virtual-volume listings take no node id, and it returns nodes as StorageNode objects rather than
 * DtoStorageNode. It also adds node registration, disk resizing and a list of hardware imulation
 * disks.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Types;

namespace LanroLia.Storage.Management.Interfaces
{
    public interface IStorageArrayManager
    {
        string HostName { get; }

        /// <summary>
        /// Takes the same collaborators as IStorageArray.Initialize but in a different order, plus
        /// an ILicenseManagerProvider.
        /// </summary>
        void Initialize(IPersistStorage persistStorage, IHostSettingsProvider hostSettingsProvider,
            WriteEvent writeEventAction, ILicenseManagerProvider licenseManagerProvider,
            IConfigurationRoot configurationRoot);

        LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload);

        LicenseRemoveResult DeleteLicense();

        /// <summary>
        /// Nodes come back as a read-only collection of StorageNode, while LocalStorageNode is a
        /// method rather than a property.
        /// </summary>
        IReadOnlyCollection<StorageNode> StorageNodes { get; }

        StorageNode LocalStorageNode();

        /// <summary>
        /// Wraps the created node's DtoStorageNode in a MiverelOperationResult.
        /// </summary>
        MiverelOperationResult<DtoStorageNode> AddStorageNode(DtoCreationStorageNode creationInfo);

        StorageUsage GetStorageUsage();

        List<StoragePhysicalDisk> GetPhysicalDisk(string nodeId);

        DtoOperationResult RescanPhysicalDisks(string nodeId);

        DtoOperationResult CheckDiskState(string nodeId, string disk, ICommandContext cmdContext);

        /// <summary>
        /// Paired with GetHardwareImulationDisks; both exchange the disk list as plain strings.
        /// </summary>
        void SetHardwareImulationDisks(List<string> disks);

        List<string> GetHardwareImulationDisks();

        List<ApplianceStoragePool> GetStoragePools();

        List<StorageVolume> GetStorageVolumes();

        OperationResult<PoolIdentity, OperationStatusCode> CreatePool(CreationPoolParams creationPool, ICommandContext cmdContext);

        DtoOperationResult EditPool(EditingPoolParams editingPoolParams, ICommandContext cmdContext);

        DtoOperationResult RebuildPool(RebuildPoolParams rebuildPoolParams);

        OperationResult<PoolIdentity, OperationStatusCode> DeletePool(string nodeId, DeletePoolParams deletePoolParams, ICommandContext cmdContext);

        StoragePoolsAvailableConfigurations GetPoolsAvailableConfigurations(string nodeId);

        List<StorageVirtualVolume> GetVirtualVolumes();

        /// <summary>
        /// Creating a virtual volume returns the WCDevice rather than a DtoOperationResult, and
        /// deleting one returns a MiverelOperationResult.
        /// </summary>
        WCDevice CreateVirtualVolume(string nodeId, CreateStorageParamsModel createParams);

        MiverelOperationResult DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParams deleteParams);

        /// <summary>
        /// Reports the outcome only as a bool, with no status code or message.
        /// </summary>
        bool ChangeDiskSize(string diskId, decimal newDiskSize);

        DtoStorageVirtualDiskAvailabilityData GetVirtualDiskAvailabilityData();

        DtoOperationResult CreateStorageVolume(CreateStorageVolumeParams createStorageVolumeParams,
            ICommandContext cmdContext);

        DtoOperationResult EditStorageVolume(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext);

        DtoOperationResult DeleteStorageVolume(DeleteStorageVolumeParams deleteStorageVolumeParams,
            ICommandContext cmdContext);

        /// <summary>
        /// Takes a mount point, whereas the IStorageArray counterpart takes a volume id.
        /// </summary>
        DtoOperationResult ConfigureHardenedRepository(string mountPoint, string username);
    }
}
