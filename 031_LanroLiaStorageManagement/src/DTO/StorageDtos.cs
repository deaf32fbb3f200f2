/*
 * Plain data holders for storage pools and their disks, persisted pool and disk records, alerts,
 * appliances and their credentials, HA partner and synchronization-journal changes, iSCSI task
 * tracking, virtual disks and node licences. None of them validates input. Every list and array
 * member starts as an empty instance, and several strings start empty, so a new object reads as
 * empty rather than null. VirtualDiskAppliance is the only class with a method, a memberwise copy.
 */
using System;
using System.Collections.Generic;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using MiveRel.Service.Client.Common.Types;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// A storage pool of an appliance.
    /// </summary>
    public class ApplianceStoragePool
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public string Node { get; set; }
        public PoolType PoolType { get; set; }
        /// <summary>
        /// RawCapacity, UsableCapacity and FreeSpace are plain longs. Nothing here keeps FreeSpace
        /// within UsableCapacity or UsableCapacity within RawCapacity.
        /// </summary>
        public long RawCapacity { get; set; }
        public long UsableCapacity { get; set; }
        public long FreeSpace { get; set; }
        public int NumberOfGroups { get; set; }
        public long ChunkSize { get; set; }
        /// <summary>
        /// HasVolumes is set on its own; it is not derived from any list in this class.
        /// </summary>
        public bool HasVolumes { get; set; }
        /// <summary>
        /// Disks and HotSpareDisks hold pool disk references, while FailedDisks holds
        /// StoragePhysicalDisk entries. All three start empty, so callers can add to them without a
        /// null check.
        /// </summary>
        public List<ApplianceStoragePoolDisk> Disks { get; set; } = new List<ApplianceStoragePoolDisk>();
        public List<ApplianceStoragePoolDisk> HotSpareDisks { get; set; } = new List<ApplianceStoragePoolDisk>();
        public List<StoragePhysicalDisk> FailedDisks { get; set; } = new List<StoragePhysicalDisk>();
    }

    public class DtoDeleteDisksParams
    {
        /// <summary>
        /// Typed as IEnumerable but starts as an empty List, so it can be enumerated before it is
        /// set.
        /// </summary>
        public IEnumerable<DtoDiskIdentity> Disks { get; set; } = new List<DtoDiskIdentity>();
    }

    public class DtoPersistStoragePool
    {
        public string Name { get; set; }
        /// <summary>
        /// Starts empty. Each entry records a disk's id, partition UUID, name, serial, media type,
        /// size and slot.
        /// </summary>
        public List<DtoPersistStorageDisk> AllDiskWithInfo { get; set; } = new List<DtoPersistStorageDisk>();
    }

    public class ApplianceStoragePoolDisk
    {
        public string DiskId { get; set; }
        public string Name { get; set; }
    }

    public class DtoPersistStorageDisk
    {
        public string Id { get; set; }
        public string PartitionUuid { get; set; }
        public string Name { get; set; }
        public string Serial { get; set; }
        public MediaType MediaType { get; set; }
        /// <summary>
        /// A long, unlike VirtualDiskAppliance.SizeBytes, which is a ulong.
        /// </summary>
        public long SizeBytes { get; set; }
        public string SlotNumber { get; set; }
    }

    public class DtoPersistStorageVolume
    {
    }

    public class DtoPersistPhysicalDisk
    {
        public string Name { get; set; }
        public string PartitionUuid { get; set; }
    }

    public class DtoStagedImport
    {
    }

    public class StagedImportPoolGroup
    {
    }

    public class StagedImportVolume
    {
    }

    /// <summary>
    /// Base of DtoActionableStorageAlert, which adds the action that resolves the alert.
    /// </summary>
    public class DtoStorageAlert
    {
        public DtoAlertType Entity { get; set; }
        public string EntityName { get; set; }
        public string Description { get; set; }
        public string NodeId { get; set; }
        public string NodeName { get; set; }
    }

    public class DtoStorageAppliance
    {
        public string Uid { get; set; }
        public string Ip { get; set; }
        public string Username { get; set; }
        public string Version { get; set; }
        public string NodeName { get; set; }
        public long Capacity { get; set; }
        /// <summary>
        /// Same member name as on DtoAddAppliance and DtoApplianceCredentials.
        /// </summary>
        public string SShPublicKey { get; set; }
        public DtoApplianceTypeEnum Type { get; set; }
    }

    public class DtoApplianceCredentials
    {
        public string Ip { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool JoinPartners { get; set; }
        public string Certificate { get; set; }
        public string SShPublicKey { get; set; }
    }

    public class DtoDeleteAppliance
    {
        public string ApplianceId { get; set; }
        /// <summary>
        /// Both flags default to false, so a removal is neither forced nor mutual unless a caller
        /// sets them.
        /// </summary>
        public bool ForceRemove { get; set; }
        public bool MutualRemove { get; set; }
    }

    public class UpdateDataConfig
    {
        public string NodeId { get; set; }
    }

    public class DtoActiveSyncInterface
    {
        public string IpAddress { get; set; }
        /// <summary>
        /// Port is a string here, while port members elsewhere, such as
        /// DtoCreationStorageNode.Port, are int.
        /// </summary>
        public string Port { get; set; }
        public string SubnetMask { get; set; }
    }

    public class DtoAddHaPartnerParams
    {
        /// <summary>
        /// NodeId, DiskId and SynchronizationJournalVolumeId start empty, while
        /// SynchronizationJournalPath starts null.
        /// </summary>
        public string NodeId { get; set; } = string.Empty;
        public string DiskId { get; set; } = string.Empty;
        public string SynchronizationJournalVolumeId { get; set; } = string.Empty;
        public string SynchronizationJournalPath { get; set; }
        public SynchronizationJournalType SynchronizationJournalType { get; set; }
        public FailoverStrategyType FailoverStrategy { get; set; }
        /// <summary>
        /// Array.Empty gives a shared zero-length array, so Nodes is not null on a new instance,
        /// but it cannot be added to. To set partners, assign a new array.
        /// </summary>
        public LanroLia.Storage.Management.Storage.PriorityParamsModel<string>[] Nodes { get; set; } = Array.Empty<LanroLia.Storage.Management.Storage.PriorityParamsModel<string>>();
    }

    public class DtoAddPartnerResultInfo
    {
        public string DeviceId { get; set; }
        public string SerialId { get; set; }
    }

    public class DtoDeleteHaPartnerParams
    {
        public bool Force { get; set; }
        public bool RemoveData { get; set; }
        /// <summary>
        /// Starts as an empty array; Force and RemoveData default to false.
        /// </summary>
        public string[] PartnerTargetNames { get; set; } = Array.Empty<string>();
        public string DiskId { get; set; } = string.Empty;
    }

    public class DtoEditHaSyncPriority
    {
        public string NodeId { get; set; }
        public string DiskId { get; set; }
        /// <summary>
        /// When unset, SyncPriority is MiverelSyncPriority.Unknown, value 0.
        /// </summary>
        public MiverelSyncPriority SyncPriority { get; set; }
    }

    public class DtoEditMaintenanceMode
    {
        public string DiskId { get; set; }
        public bool State { get; set; }
        public string NodeId { get; set; }
        public bool Force { get; set; }
    }

    public class DtoHaSynchronizationParams
    {
        public string NodeId { get; set; }
        public string DiskId { get; set; }
    }

    public class DtoStorageChangeSyncStrategyParams
    {
        public string DiskId { get; set; } = string.Empty;
        public string NodeId { get; set; } = string.Empty;
        public SynchronizationJournalType NewType { get; set; }
        /// <summary>
        /// Starts as an empty array. Each entry names a node with its journal volume, path and
        /// priority.
        /// </summary>
        public DtoNodeSyncJournal[] Nodes { get; set; } = Array.Empty<DtoNodeSyncJournal>();
    }

    public class DtoNodeSyncJournal
    {
        public string NodeId { get; set; } = string.Empty;
        public string SynchronizationJournalVolumeId { get; set; } = string.Empty;
        public string Path { get; set; }
        /// <summary>
        /// A plain int; no range is kept here.
        /// </summary>
        public int Priority { get; set; }
    }

    public class DtoDataPool
    {
    }

    public class DtoOpenCASParams
    {
    }

    public class DtoZFSParams
    {
    }

    public class LvDetails
    {
        public string VgName { get; set; }
        public string LvName { get; set; }
    }

    public class PvDetails
    {
        public string PvName { get; set; }
        public string VgName { get; set; }
    }

    public class RegisterIscsiTaskInfo
    {
        public string Name { get; set; }
        public string Target { get; set; }
        public string NodeId { get; set; }
        /// <summary>
        /// Starts as an empty list, so partners can be appended directly.
        /// </summary>
        public List<Storage.VirtualVolumePartnerInfo> Partners { get; set; } = new List<Storage.VirtualVolumePartnerInfo>();
    }

    public class CompleteIscsiTaskInfo
    {
        public string VolumeName { get; set; }
        public string VolumeTarget { get; set; }
        public string NodeId { get; set; }
        /// <summary>
        /// Defaults to false, so a result has to set it to report success.
        /// </summary>
        public bool IsSuccess { get; set; }
    }

    public class VirtualDiskAppliance
    {
        public string ApplianceId { get; set; }
        public string VirtualDiskId { get; set; }
        public string IscsiLun { get; set; }
        public string VolumeName { get; set; }
        public string SerialId { get; set; }
        /// <summary>
        /// A ulong, so the size cannot be negative.
        /// </summary>
        public ulong SizeBytes { get; set; }

        /// <summary>
        /// MemberwiseClone copies each member value. Every member is a string or a ulong, and
        /// strings are immutable. So setting, for example, VolumeName on the copy leaves the
        /// original unchanged.
        /// </summary>
        public VirtualDiskAppliance Clone()
        {
            return (VirtualDiskAppliance)MemberwiseClone();
        }
    }

    public class Bmc
    {
    }

    /// <summary>
    /// A licence as the licence service reports it for a storage node.
    /// </summary>
    public class MiverelStorageNodeLicense
    {
        public int LicenseID { get; set; }
        /// <summary>
        /// The string members start empty, except LicensedPlugins and UnlimitedPlugins, which start
        /// null.
        /// </summary>
        public string UserName { get; set; } = string.Empty;
        public string Organization { get; set; } = string.Empty;
        public string MachineID { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public string LicenseName { get; set; } = string.Empty;
        public int ActiveLicenseCount { get; set; }
        /// <summary>
        /// Nullable, so a missing date is null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// A plain int; no range is enforced here.
        /// </summary>
        public int TrialDaysLeft { get; set; }
        public long MaxStorageCapacityBytes { get; set; }
        public int ServersPerLicense { get; set; }
        public string LicensedPlugins { get; set; }
        public string UnlimitedPlugins { get; set; }
        public int LicenseTypeNumber { get; set; }
        public bool LicenseFree { get; set; }
        public bool LicenseTrial { get; set; }
        public bool HaLicenseInstalled { get; set; }
        public bool StandaloneLimited { get; set; }
        public bool HALimited { get; set; }
        /// <summary>
        /// Starts as a new DtoLicenseFlags instance, so Flags is not null on a new object.
        /// </summary>
        public DtoLicenseFlags Flags { get; set; } = new DtoLicenseFlags();
    }
}
