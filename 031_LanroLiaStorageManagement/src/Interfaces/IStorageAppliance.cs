/*
 * Contract for one storage appliance that combines identity, network management and service
 * operations with licensing, physical disks, pools, storage volumes, virtual volumes, tape
 * libraries, SPDK settings and configuration export and import. Most operations are asynchronous
 * and take an ICommandContext that is passed in on each call. The appliance raises
 * UpdateStorageInfoEvent with a forceSync flag, the same flag that UpdateInfoAsync accepts.
 */
using Newtonsoft.Json.Linq;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.SPDK;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using MiveRel.Service.Client.Common.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Interfaces
{
    /// <summary>
    /// Handler signature for UpdateStorageInfoEvent; forceSync has the same name as the parameter
    /// of UpdateInfoAsync.
    /// </summary>
    public delegate void UpdateStorageInfo(bool forceSync);
    /// <summary>
    /// Inherits Id, Ip, HostName and IsLocal from IStorageApplianceIdentity, and the network and
    /// service members from the other two bases, so anyone holding this interface can reach all of
    /// them.
    /// </summary>
    public interface IStorageAppliance : IStorageApplianceIdentity, IApplianceNetworkManagement, IApplianceServiceOperations
    {
        bool NeedReboot { get; }
        string Version { get; }
        /// <summary>
        /// There are three separate license checks (base, HA and NVMe-oF HA), each awaited on its
        /// own; one passing says nothing about the others.
        /// </summary>
        Task<bool> IsLicensedAsync();
        Task<bool> IsHaLicensedAsync();
        Task<bool> IsNvmfHaLicensedAsync();
        Task<string[]> GetLicensedPluginsAsync();
        /// <summary>
        /// The ActivateLicense on ILicenseService takes only the upload, while the ActivateLicense
        /// declared below also takes a command context.
        /// </summary>
        ILicenseService LicenseService { get; }
        string ApplianceVersion { get; }
        ApplianceStatusEnum Status { get; }
        bool IsServiceConfigured { get; }

        string[] Partners { get; }
        event UpdateStorageInfo UpdateStorageInfoEvent;

        Task<string> GetSshPublicKeyAsync();
        
        /// <summary>
        /// Synchronous, unlike GetLicenseAsync next to it, so the caller blocks until activation
        /// returns.
        /// </summary>
        LicenseActivateResult ActivateLicense(LicenseUpload licenseUpload, ICommandContext context);
        Task<DtoStorageNodeLicense> GetLicenseAsync(ICommandContext context);
        
        /// <summary>
        /// The three flags choose which optional sections go into the returned node DTO; with all
        /// of them false, only the base node data is asked for.
        /// </summary>
        Task<DtoStorageNode> GetDtoStorageNodeAsync(bool includeNetworkAdapters, bool includeSshInfo, bool includeHardwareInfo, ICommandContext context);
        /// <summary>
        /// Returns void and is not async, so any failure can only surface as an exception.
        /// </summary>
        void RemoveStorageNode(string nodeId, ICommandContext context);
        
        Task<StorageUsage> GetStorageUsageAsync(ICommandContext context);
        
        Task<List<StoragePhysicalDisk>> GetPhysicalDiskAsync(string nodeId, ICommandContext context);
        Task<DtoOperationResult> RescanPhysicalDisksAsync(string nodeId, ICommandContext context);
        Task<DtoOperationResult> WipeDisksAsync(DtoWipeDisksParams dtoWipeDisksParams, ICommandContext context);
        Task<DtoOperationResult> DeleteDisksAsync(DtoDeleteDisksParams deleteDisksParams, ICommandContext cmdContext);
        
        Task<List<ApplianceStoragePool>> GetStoragePoolsAsync(ICommandContext context);
        Task<List<StorageVolume>> GetStorageVolumesAsync(ICommandContext context);
        /// <summary>
        /// CreatePoolAsync and DeletePoolAsync return the pool identity together with a status
        /// code, while EditPoolAsync and RebuildPoolAsync return only a DtoOperationResult.
        /// </summary>
        Task<OperationResult<PoolIdentity, OperationStatusCode>> CreatePoolAsync(CreationPoolParams creationPool, ICommandContext cmdContext);
        Task<DtoOperationResult> EditPoolAsync(EditingPoolParams editingPoolParams, ICommandContext cmdContext);
        Task<DtoOperationResult> RebuildPoolAsync(RebuildPoolParams rebuildPoolParams, ICommandContext context);
 
        Task<OperationResult<PoolIdentity, OperationStatusCode>> DeletePoolAsync(DeletePoolParams deletePoolParams, ICommandContext cmdContext);
        
        /// <summary>
        /// This overload has no needCheckMissingLun flag; the overload on the next line adds it.
        /// </summary>
        Task<List<StorageVirtualVolume>> GetVirtualVolumes(ICommandContext context);
        Task<List<StorageVirtualVolume>> GetVirtualVolumes(bool needCheckMissingLun, ICommandContext context);
        Task<StorageVirtualVolume> CreateSimpleVirtualDiskAsync(string nodeId, HAVirtualDiskCreationParams createParams, ICommandContext context);
        /// <summary>
        /// The HA sync members are synchronous. EditHaSynchronizationPriority also takes no command
        /// context.
        /// </summary>
        void SyncHaDevice(DtoHaSynchronizationParams syncParams, ICommandContext context);
        void MarkSynchronized(DtoHaSynchronizationParams syncParams, ICommandContext context);
        void EditHaSynchronizationPriority(DtoEditHaSyncPriority editParams);
        
        /// <summary>
        /// The NVMe-oF members split into creating a simple volume, creating an HA volume, creating
        /// a partner device, and removing a partner device.
        /// </summary>
        Task CreateSimpleNvmfVirtualDiskAsync(NvmfVirtualVolumeCreationParams creationParams, ICommandContext context);
        Task CreateHaNvmfVirtualDisk(HaNvmfVirtualVolumeCreationParams creationParams, ICommandContext context);
        Task CreateNvmfHaPartnerDeviceAsync(NvmfHaDeviceCreationParams haDeviceParams, ICommandContext context);
        Task RemoveHaNvmfPartnerDeviceAsync(NvmfHaPartnerDeletionParams partnerDeletionParams, ICommandContext context);
        
        Task SwitchMaintenanceModeAsync(DtoEditMaintenanceMode editParams);

        /// <summary>
        /// The target nodes and the existing device are passed separately from addParams.
        /// </summary>
        Task<DtoAddPartnerResultInfo> AddHaPartnerAsync(DtoAddHaPartnerParams addParams,
            MiverelStorageNodeParam[] targetNodes, StorageVirtualVolume device, ICommandContext context);

        Task RemoveHaPartnerAsync(DtoDeleteHaPartnerParams deleteParams,
            StorageVirtualVolume virtualDisk, ICommandContext context);

        /// <summary>
        /// Target nodes come as a List here, whereas AddHaPartnerAsync takes an array.
        /// </summary>
        Task CreateHaVirtualDiskAsync(HAVirtualDiskCreationParams createParams, List<MiverelStorageNodeParam> targetNodes, ICommandContext context);
        Task<MiverelOperationResult> DeleteVirtualVolumeAsync(string nodeId, VirtualVolumeDeleteParams deleteParams,
            ICommandContext context);
        /// <summary>
        /// A resize reports only success as a bool, with no detailed operation result.
        /// </summary>
        Task<bool> ChangeDiskSizeAsync(VirtualVolumeEditParams virtualVolumeEditParams, ICommandContext context);
        /// <summary>
        /// The iSCSI channel change is addressed by virtual volume id. The NVMe-oF and partner
        /// variants below carry their target inside the config object.
        /// </summary>
        Task ChangeHaCommunicationChannelsAsync(string virtualVolumeId, IEnumerable<IscsiHaCommunicationChannelsConfig> channelsConfigs,
            ICommandContext context);
        Task ChangeNvmfHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context);
        Task ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context);
        Task<DtoOperationResult> ChangeAccessRightsAsync(ChangeAccessRightsParams changeAccessRightsParams,
            ICommandContext context);
        Task<DtoOperationResult> ChangeHaSyncStrategyAsync(DtoStorageChangeSyncStrategyParams changeParams,
            ICommandContext context);

        Task<DtoStorageVirtualDiskAvailabilityData> GetVirtualDiskAvailabilityDataAsync(ICommandContext context);
        
        Task<DtoOperationResult> CreateStorageVolumeAsync(CreateStorageVolumeParams createStorageVolumeParams, ICommandContext cmdContext);
        Task<DtoOperationResult> EditStorageVolumeAsync(EditStorageVolumeParams editStorageVolumeParams, ICommandContext cmdContext);
        
        Task<DtoOperationResult> DeleteStorageVolumeAsync(DeleteStorageVolumeParams deleteStorageVolumeParams, ICommandContext cmdContext);
        Task<List<DtoVolumeDetails>> GetStorageVolumeInfoAsync(string[] volumeIds,  ICommandContext context);
        /// <summary>
        /// Takes only a mount point and a user name, with no command context.
        /// </summary>
        Task<DtoOperationResult> ConfigureHardenedRepositoryAsync(string mountPoint, string username);

        Task DeleteApplianceAsync(DtoDeleteAppliance data, ICommandContext context);
        Task AddStorageApplianceAsync(DtoApplianceCredentials credentials, ICommandContext context);
        Task ChangeSshServiceStateAsync(bool serviceState, ICommandContext context);
        
        /// <summary>
        /// Both SPDK settings calls return a settings object; the change call hands back the
        /// settings as they stand after the change.
        /// </summary>
        Task<SpdkSettings> GetSpdkSettingsAsync();
        Task<SpdkSettings> ChangeSpdkSettingsAsync(SpdkSettings settings);
        Task PrepareSpdkEnvironmentAsync(ICommandContext context);
        /// <summary>
        /// Returns a Task even though the name has no Async suffix, so callers must await it.
        /// GetVTLDevices and GetApplianceConfiguration are the same.
        /// </summary>
        Task<IEnumerable<DtoStorageAlert>> GetAlerts(ICommandContext context);
        Task UpdateInfoAsync(bool forceSync, ICommandContext context);
        Task<List<DtoStorageVTLDevice>> GetVTLDevices(ICommandContext context);
        /// <summary>
        /// The VTL parameter types are qualified through DTO.VTL, because that namespace is not
        /// imported at the top of the file.
        /// </summary>
        Task AddVtlTapeAsync(string vtlId, DTO.VTL.DtoAddVTLTapeParams addVTLTapeParams, ICommandContext context);
        Task CreateVTLDeviceAsync(DTO.VTL.DtoCreateVTLDeviceParams createVTLDeviceParams, ICommandContext context);
        Task DeleteVTLDeviceAsync(DTO.VTL.DtoDeleteVTLDeviceParams deleteVTLDeviceParams, ICommandContext context);
        Task WriteProtectOfTapesAsync(DTO.VTL.DtoStorageWriteProtectTapeParams writeProtectTapeParams, ICommandContext context);
        Task MoveVTLTapesAsync(DTO.VTL.DtoStorageMoveVTLTapeParams moveVTLTapeParams, ICommandContext context);
        Task DeleteVtlTapesAsync(DTO.VTL.DtoStorageDeleteVtlTapesParams deleteVtlTapesParams, ICommandContext context);

        Task<DtoApplianceConfiguration> GetApplianceConfiguration();
        /// <summary>
        /// Import is synchronous, while GetApplianceConfiguration, the matching export, is
        /// asynchronous.
        /// </summary>
        void ImportApplianceConfiguration(DtoApplianceConfiguration configuration);
    }
}
