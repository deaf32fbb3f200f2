/*
 * Carries the state of one storage pool on a node as settable properties with no logic of their
 * own, on top of DtoBase; capacities, disk lists, flags and resync status all travel together in
 * one object.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// A storage pool of a node as the GetStoragePools command answers it; disks are given by name or id.
    /// </summary>
    public class DtoStoragePool : DtoBase
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string FriendlyName { get; set; }

        public string Node { get; set; }

        public DtoStorageType Type { get; set; }

        public DtoStorageState State { get; set; }

        /// <summary>
        /// ResiliencyType and PoolType share the DtoPoolType enum, and nothing here keeps the two
        /// equal.
        /// </summary>
        public DtoPoolType ResiliencyType { get; set; }

        public long UsableCapacity { get; set; }

        public long RawCapacity { get; set; }

        public long FreeSpace { get; set; }

        /// <summary>
        /// None of the lists here has an initializer, so each stays null until it is set; check
        /// before enumerating.
        /// </summary>
        public List<string> DisksId { get; set; }

        public List<string> HotSpareDisksId { get; set; }

        public List<string> FailedDisks { get; set; }

        public List<string> FailedDisksId { get; set; }

        public List<DtoPersistStorageDisk> FailedDisksInfo { get; set; }

        public int NumberOfGroups { get; set; }

        public DtoPoolType PoolType { get; set; }

        public string Notes { get; set; }

        public bool SetLimitForPoolCapacity { get; set; }

        public DtoResyncStatus ResyncStatus { get; set; }

        public bool HasVirtualDisks { get; set; }

        public bool HasShares { get; set; }

        public bool HasVolumes { get; set; }

        public bool CanExtend { get; set; }

        /// <summary>
        /// Holds a byte count next to the CanExtend flag; nothing here ties the two together.
        /// </summary>
        public long ExtentedSizeBytes { get; set; }

        public bool IsOldVersion { get; set; }

        public List<string> MasterNodesIds { get; set; }
    }
}
