using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Each entry names a disk by node id and disk name. Disks with the same name on different
    /// nodes are different entries.
    /// </summary>
    public class DtoWipeDisksParams : DtoBase
    {
        /// <summary>
        /// This defaults to an empty list, so a request with no disks enumerates as empty.
        /// </summary>
        public IEnumerable<DtoDiskIdentity> Disks { get; set; } = new List<DtoDiskIdentity>();
    }

    /// <summary>
    /// Disk acknowledge
    /// </summary>
    public class DtoDiskIdentity
    {
        /// <summary>
        /// Node id
        /// </summary>
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Disk name
        /// </summary>
        public string DiskName { get; set; } = string.Empty;
    }
}
