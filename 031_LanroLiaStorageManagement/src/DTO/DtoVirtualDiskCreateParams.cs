/*
 * Carries the inputs for creating a virtual disk: its name, size in megabytes, node priorities,
 * and cache mode and size.
 */
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoVirtualDiskCreateParams
    {
        public string DiskName { get; set; }
        public decimal DiskSizeMb { get; set; }
        public IEnumerable<DtoStorageNodesPriority> NodesPriority { get; set; }
        public DtoCacheMode CacheMode { get; set; }
        public decimal CacheSizeMb { get; set; }
    }
}
