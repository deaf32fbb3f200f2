using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// RemoveDisks and ReplacementDisks default to empty lists, so a rebuild with no disks in
    /// either list sends empty lists rather than null.
    /// </summary>
    public class RebuildPoolParams
    {
        /// <summary>
        /// Node id
        /// </summary>
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Pool id
        /// </summary>
        public string PoolId { get; set; } = string.Empty;

        /// <summary>
        /// Rebuild without replace (false) or with replace of new disk (true)
        /// </summary>
        public bool Replace { get; set; }

        /// <summary>
        /// Disks to remove
        /// </summary>
        public List<string> RemoveDisks { get; set; } = new List<string>();

        /// <summary>
        /// Replacement disks. Each item should be a full path or short name with mask /dev/name or name respectively
        /// </summary>
        public List<string> ReplacementDisks { get; set; } = new List<string>();
    }
}
