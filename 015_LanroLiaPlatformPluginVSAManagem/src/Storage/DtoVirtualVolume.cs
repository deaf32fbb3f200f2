/*
 * Describes a virtual volume as a whole: identity, node, target addresses, availability and
 * states, pool, capacity, LUN, sync state and settings, maintenance mode, failover and transport,
 * plus per-appliance records in Appliances and an interface list. HasSessions is derived rather
 * than stored, so only Sessions needs to be set.
 */
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoVirtualVolume : DtoBase
    {
        public string NodeId { get; set; }

        public string NodeName { get; set; }
       
        public string Id { get; set; }

        public IEnumerable<DtoTargetAddress> TargetAddresses { get; set; }
       
        public string VolumeName { get; set; }
        
        public string StorageVolumeName { get; set; }

        /// <summary>
        /// These two strings default to string.Empty; the other strings and the lists stay null
        /// until assigned.
        /// </summary>
        public string SyncJournalStorageVolumeName { get; set; } = string.Empty;

        public string StorageInfo { get; set; } = string.Empty;
        
        public DtoAvailabilityType Availability { get; set; }
       
        public DtoStateType State { get; set; }
       
        public DtoDeviceState DeviceState { get; set; }
        
        public string PoolId { get; set; }
       
        public long Capacity { get; set; }
       
        public string IscsiLun { get; set; }

        /// <summary>
        /// Computed on each read from Sessions: 0 or any negative count gives false, 3 gives true;
        /// it has no setter.
        /// </summary>
        public bool HasSessions => Sessions > 0;

        public int Sessions { get; set; }

        public string SerialId { get; set; }
       
        public int SectorSizeBytes { get; set; }

        public DtoSynchronizationState SynchronizationState { get; set; }

        public DtoMiverelHaNodeType HaNodeType { get; set; }

        public List<DtoVirtualDiskAppliance> Appliances { get; set; }

        public List<DtoMiverelInterface> Interfaces { get; set; }

        public bool MaintenanceMode { get; set; }

        public DtoHaSyncPriorityEnum SyncPriority { get; set; }

        public DtoMiverelFailoverType FailoverType { get; set; }

        public DtoVirtualVolumeType Type { get; set; }

        /// <summary>
        /// Transport is nullable, so a volume may carry no transport type.
        /// </summary>
        public DtoTransportType? Transport { get; set; }

        public DtoSynchronizationJournalType SyncJournalMode { get; set; }
    }
}
