using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// The three list members have no default and may be null. Null and empty both mean there is no
    /// change of that kind.
    /// </summary>
    public class EditingPoolParams : CreationPoolParams
    {
        /// <summary>
        /// Pool id
        /// </summary>
        public string PoolId { get; set; } = string.Empty;

        /// <summary>
        /// New device disks to sdd (available only for pools with levels that not support adding new disk, like RAID0, RAID1)
        /// </summary>
        public List<string> NewDisks { get; set; }

        /// <summary>
        /// New hot spare disks to sdd (available only for pools)
        /// </summary>
        public List<string> NewHotSpareDisks { get; set; }

        /// <summary>
        /// Hot spare disks to delete (available only for pools)
        /// </summary>
        public List<string> RemoveHotSpareDisks { get; set; }
    }
}
