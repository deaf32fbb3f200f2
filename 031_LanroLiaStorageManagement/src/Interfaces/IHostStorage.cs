/*
 * Host-level storage facade. It exposes the host's physical disks, pools, volumes, LVM logical and
 * physical volume details, and virtual volumes as lists, and the operations that create, edit,
 * rebuild, delete and wipe them. Most change operations take an ICommandContext;
 * RescanPhysicalDisksAsync, RebuildPoolAsync, ChangePartnerHaChannelsAsync and the SPDK and
 * appliance configuration calls do not. Results come in several shapes: DtoOperationResult,
 * OperationResult with PoolIdentity, a bare PoolIdentity, MiverelOperationResult and
 * StorageVirtualVolume.
 */
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using LanroLia.Storage.Management.DTO.VTL;
using System.Collections.Generic;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;
using HostStorageType = LanroLia.Storage.Management.Storage.Host.HostStorageType;
using DtoStorageLUN = LanroLia.Storage.Management.Storage.VirtualVolume.DtoStorageLUN;
using HostStoragePool = LanroLia.Storage.Management.Storage.Host.HostStoragePool;
using GenerateOpenCASNameParamsProcess = LanroLia.Storage.Management.HostComponent.Types.GenerateOpenCASNameParamsProcess;
using System.Runtime.InteropServices.ComTypes;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Storage.Management.DistributedLock;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Common.Command;
using LogicalDevice = LanroLia.Storage.Management.Storage.Host.LogicalDevice;
using System.Net.Http;
using LanroLia.DTO;
using LanroLia.Storage.Management.Types;
using LanroLia.Storage.Management.Types.Host;
using LanroLia.Storage.Management.Storage.Host;
using MiveRel.Service.Client.Common.Types;
using LicenseFeature = MiveRel.Service.Client.Common.Types.LicenseFeature;
using LanroLia.Storage.Management.HostComponent.Types;

namespace LanroLia.Storage.Management.Interfaces;

internal interface IHostStorage
{
    /// <summary>
    /// Read-only flag, matching IHostComponent.NeedReboot by name.
    /// </summary>
    bool NeedReboot { get; }
    List<StorageHostPhysicalDisk> PhysicalDisks { get; }
    List<HostStoragePool> Pools { get; }
    List<StorageVolume> Volumes { get; }
    List<LvDetails> Lvs { get; }
    List<PvDetails> Pvs { get; }
    List<StorageVirtualVolume> VirtualVolumes { get; }
    /// <summary>
    /// Pool lookups take the id as a string, while CreateStorageVolumeParams carries PoolId as an
    /// int.
    /// </summary>
    HostStoragePool GetPoolById(string id);
    HostStoragePool GetPoolByName(string name);

    /// <summary>
    /// Get latest information about pools and volumes
    /// </summary>
    Task UpdateStorageInfoAsync();

    /// <summary>
    /// Rescan physical disks 
    /// </summary>
    Task<DtoOperationResult> RescanPhysicalDisksAsync();

    /// <summary>
    /// Takes the disk as a string and needs a command context, unlike the rescan above.
    /// </summary>
    Task<DtoOperationResult> WipeDiskAsync(string disk, ICommandContext cmdContext);

    /// <summary>
    /// Synchronous; takes the volume id as a string.
    /// </summary>
    string GetVolumeLocation(string volumeId);
    /// <summary>
    /// Returns a PoolIdentity with an OperationStatusCode, unlike EditPoolAsync and
    /// RebuildPoolAsync, which return a DtoOperationResult.
    /// </summary>
    Task<OperationResult<PoolIdentity, OperationStatusCode>> CreatePoolAsync(CreationPoolParams creationPoolParams, ICommandContext cmdContext);
    Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams, ICommandContext cmdContext);
    Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams);
    /// <summary>
    /// Returns a PoolIdentity directly, with no status wrapper.
    /// </summary>
    Task<PoolIdentity> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext);
    Task<DtoOperationResult> CreateStorageVolumeAsync(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext);
    Task<DtoOperationResult> EditStorageVolumeAsync(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext);
    /// <summary>
    /// The parameters carry a single NodeId and VolumeId and also a Volumes list for a request
    /// covering several volumes.
    /// </summary>
    Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams,ICommandContext cmdContext);
    /// <summary>
    /// Takes the volume id as a string, while DeleteStorageVolumeParams uses an int.
    /// </summary>
    Task<string[]> GetStorageVolumesFoldersAsync(string volumeId);
    /// <summary>
    /// Returns a MiverelOperationResult, not the DtoOperationResult of the other deletions.
    /// </summary>
    Task<MiverelOperationResult> DeleteVirtualVolumeAsync(string nodeId, Storage.VirtualVolumeDeleteParams deleteParams, ICommandContext context);
    /// <summary>
    /// Uses the same HAVirtualDiskCreationParams as CreateHaVirtualDiskAsync, but adds one node id
    /// where the HA call takes a list of target nodes.
    /// </summary>
    Task<StorageVirtualVolume> CreateSimpleVirtualDiskAsync(string nodeId, Storage.VirtualVolume.HAVirtualDiskCreationParams createParams,
        ICommandContext context);
    Task<StorageVirtualVolume> CreateHaVirtualDiskAsync(Storage.VirtualVolume.HAVirtualDiskCreationParams createParams,
        List<MiverelStorageNodeParam> targetNodes, ICommandContext context);
    /// <summary>
    /// The NVMe-oF variants have their own parameter types for simple and HA volumes.
    /// </summary>
    Task<StorageVirtualVolume> CreateSimpleNvmfVirtualDiskAsync(Storage.VirtualVolume.NvmfVirtualVolumeCreationParams creationParams, ICommandContext context);
    /// <summary>
    /// Returns a Task like the others.
    /// </summary>
    Task<StorageVirtualVolume> CreateHaNvmfVirtualDisk(Storage.VirtualVolume.HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context);
    /// <summary>
    /// Creating and removing an HA partner device use separate parameter types.
    /// </summary>
    Task<StorageVirtualVolume> CreateHaPartnerDeviceAsync(Storage.VirtualVolume.NvmfHaDeviceCreationParams haDeviceParams, ICommandContext context);
    Task RemoveHaNvmfPartnerDeviceAsync(Storage.VirtualVolume.NvmfHaPartnerDeletionParams partnerDeletionParams, ICommandContext context);
    /// <summary>
    /// Changes the NVMe-oF HA channels with a command context; the partner variant below takes
    /// none.
    /// </summary>
    Task ChangeNvmfHaCommunicationChannelsAsync(Storage.VirtualVolume.HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context);
    Task ChangePartnerHaChannelsAsync(Storage.VirtualVolume.PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig);
    /// <summary>
    /// Both SPDK settings calls return SpdkSettings; the change call returns the settings after the
    /// change.
    /// </summary>
    Task<SpdkSettings> GetSpdkSettings();
    Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings);
    Task PrepareSpdkEnvironmentAsync();
    /// <summary>
    /// Reading the appliance configuration is asynchronous, while importing it is synchronous and
    /// returns nothing.
    /// </summary>
    Task<DtoApplianceConfiguration> GetApplianceConfiguration();
    void ImportApplianceConfiguration(DtoApplianceConfiguration configuration);
}
