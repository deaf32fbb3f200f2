/*
 * Declares an internal contract for a storage backend. It exposes cached collections of virtual
 * disks, tape-library targets and storage nodes, plus monitoring info, and offers operations
 * addressed by node id, disk id or device. The collection properties have no setters at this
 * level. UpdateStorageInfo, which takes a CancellationToken, is the only member here that names a
 * refresh.
 */
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.LicenseManager;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.MiveRel;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Storage.Management.Types;
using MiveRel.Service.Client.Common.Types;
using System.Collections.Generic;
using System.Threading;

namespace LanroLia.Storage.Management.Interfaces
{
    interface IMiveRelStorage
    {
        List<VirtualDisk> VirtualDisks { get; }
        List<WCSWVTLTarget> VTLTargets { get; }
        StorageMonitorInfo StorageMonitorInfo { get; }
        IReadOnlyCollection<SwStorageNode> MiverelStorageNodes { get; }
        /// <summary>
        /// Takes an IHostIpAddressProvider on each call instead of holding one, so the caller
        /// decides how host addresses are resolved for the new volume.
        /// </summary>
        WCDevice CreateVirtualVolume(string nodeId, HAVirtualDiskCreationParams createParams, IHostIpAddressProvider hostIpAddressProvider);
        LicenseFileInfo ValidateLicense(string nodeId, string filePath);
        bool RemoveLicense(string nodeId);
        bool SetLicense(string nodeId, string filePath);
        /// <summary>
        /// The removeData flag travels with the device, and the outcome comes back as a result
        /// object rather than a bool.
        /// </summary>
        MiverelOperationResult RemoveStorage(string nodeId, SWDevice device, bool removeData);
        void CheckRAMForCache(List<VirtualDisk> virtualDisks);
        bool ChangeDiskSize(string diskId, long newDiskSize);
        void ChangeHaCommunicationChannels(VirtualDisk virtualDisk, IEnumerable<IscsiHaCommunicationChannelsConfig> channelsConfigs);
        void ChangeAccessRights(ChangeAccessRightsParams changeAccessRightsParams);
        void ChangeHaSyncStrategy(DtoStorageChangeSyncStrategyParams changeParams);
        /// <summary>
        /// The caller supplies name resolution and license access on each call; the new node DTO
        /// comes back inside the result wrapper.
        /// </summary>
        MiverelOperationResult<DtoStorageNode> AddStorageNode(DtoCreationStorageNode nodeConfig, IStorageNodeNameResolver nameResolver, ILicenseManagerProvider licenseManagerProvider);
        bool RemoveStorageNode(string nodeId);
        MiverelOperationResult<SwStorageNode> EditStorageNode(string nodeId, DtoStorageNodeUpdateConfig updateConfig);
        IEnumerable<DtoActiveSyncInterface> GetStorageNodeInterfaces(string nodeId);
        IEnumerable<VirtualDisk> LoadExistingDetachedVirtualDisk(string datastoreId);
        string SetStoragePoolPath(string nodeId, string path);
        void UpdateStorageInfo(CancellationToken cancellationToken);
    }
}
