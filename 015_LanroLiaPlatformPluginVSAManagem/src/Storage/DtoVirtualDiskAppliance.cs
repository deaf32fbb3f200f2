/*
 * Describes a virtual disk as seen on one appliance: the appliance, its pool and volume with their
 * free and usable sizes in bytes, target addresses, iSCSI LUN, HA node type, synchronization
 * state, sessions with access lists, and the sync journal volume. DtoVirtualVolume holds a list of
 * these in its Appliances property.
 */
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoVirtualDiskAppliance : DtoBase
    {
        public bool ApplianceStatus { get; set; }

        public string Path { get; set; }

        public string ApplianceId { get; set; }

        public string ApplianceName { get; set; }

        public string PoolId { get; set; }

        public IEnumerable<DtoTargetAddress> TargetAddresses { get; set; }

        public string PoolName { get; set; }

        /// <summary>
        /// PoolType is nullable here, unlike the non-nullable PoolType in DtoStorageVolume.
        /// </summary>
        public DtoPoolType? PoolType { get; set; }

        public string VolumeId { get; set; }

        public string VolumeName { get; set; }

        /// <summary>
        /// StorageInfo starts as string.Empty; the other strings and the collections start null
        /// until set.
        /// </summary>
        public string StorageInfo { get; set; } = string.Empty;

        public long VolumeFreeSizeBytes { get; set; }

        public long VolumeUsableSizeBytes { get; set; }

        public DtoMiverelHaNodeType HaNodeType { get; set; }

        public string IscsiLun { get; set; }

        public DtoSynchronizationState SynchronizationState { get; set; }

        public List<DtoSessionAndACL> SessionAndACLs { get; set; }

        public string VirtualDiskId { get; set; }

        public string SyncJournalStorageVolumeId { get; set; }

        public string SyncJournalStorageVolumeName { get; set; }

        public DtoVirtualVolumeAvailabilityState VirtualDiskAvailabilityState { get; set; }
    }
}
