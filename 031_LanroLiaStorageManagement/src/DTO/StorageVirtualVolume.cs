/*
 * Holds one virtual volume as seen on a node, with its high-availability, sync, interface and
 * transport settings. Clone gives a copy whose Appliances, Interfaces and TargetAddresses are
 * rebuilt instead of sharing the original collections.
 */
using MiveRel.Service.Client.Common.Types; 
using LanroLia.Storage.Management.Storage;

namespace LanroLia.Storage.Management.DTO
{
    public class StorageVirtualVolume
    {
        public string NodeId { get; set; } = string.Empty;

        public string NodeName { get; set; } = string.Empty;

        public string Id { get; set; } = string.Empty;

        public string VolumeName { get; set; } = string.Empty;

        public string StorageVolumeName { get; set; } = string.Empty;

        public string StorageInfo { get; set; } = string.Empty;

        public string IscsiLun { get; set; } = string.Empty;

        public string? PoolId { get; set; }

        public long Capacity { get; set; }

        public int Sessions { get; set; }

        public int SectorSizeBytes { get; set; }

        public LanroLia.Storage.Management.Storage.SynchronizationState SynchronizationState { get; set; }

        public MiverelHaNodeType HaNodeType { get; set; }

        public List<VirtualDiskAppliance>? Appliances { get; set; }

        public string SyncJournalStorageVolumeName { get; set; } = string.Empty;

        public string SerialId { get; set; } = string.Empty;

        public AvailabilityType Availability { get; set; }

        public bool MaintenanceMode { get; set; }

        public StateType State { get; set; }

        public MiverelSyncPriority SyncPriority { get; set; }

        public MiverelFailoverType FailoverType { get; set; }

        public DeviceState DeviceState { get; set; }

        public VirtualVolumeType Type { get; set; }

        public List<MiverelInterface> Interfaces { get; set; } = new List<MiverelInterface>();

        /// <summary>
        /// Derived from Sessions: 0 gives false, 2 gives true, and a negative count also gives
        /// false.
        /// </summary>
        public bool HasSessions => Sessions > 0;

        public Storage.VirtualVolume.TransportType? Transport { get; set; }

        public IEnumerable<Storage.VirtualVolume.TargetAddress>? TargetAddresses { get; set; }
        public SyncJournalMode SyncJournalMode { get; set; }

        /// <summary>
        /// Requires Interfaces to be non-null, because it is projected below without a null check.
        /// </summary>
        public StorageVirtualVolume Clone()
        {
            // MemberwiseClone keeps the runtime type, so cloning a CacheStroageVirualVolume
            // returns one. It also copies every field, including the collection references that
            // are replaced below.
            var clone = (StorageVirtualVolume)this.MemberwiseClone();

            // A null Appliances stays null; otherwise each item is copied through its own Clone
            // into a new list.
            clone.Appliances = this.Appliances?.Select(p => p.Clone()).ToList();
            // Interfaces are rebuilt field by field, so a property added to MiverelInterface is
            // lost in clones unless it is added here too.
            clone.Interfaces = this.Interfaces.Select(p =>
                new MiverelInterface { Ip = p.Ip, Port = p.Port, Type = p.Type, Target = p.Target, ApplianceName = p.ApplianceName, IsDown = p.IsDown }).ToList();
            // Not materialized with ToList, so each enumeration of the copy calls Clone again on
            // whatever the original sequence yields at that moment.
            clone.TargetAddresses = this.TargetAddresses?.Select(p => p.Clone());

            return clone;
        }
    }

    /// <summary>
    /// Adds nothing to its base; Clone on an instance still returns this derived type, typed as
    /// StorageVirtualVolume.
    /// </summary>
    public class CacheStroageVirualVolume : StorageVirtualVolume
    {
    }

}
