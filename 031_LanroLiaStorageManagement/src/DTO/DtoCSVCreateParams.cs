/*
 * Carries the inputs for creating a CSV: its name, size in bytes, per-node priorities, and cache
 * mode and size.
 */
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoCSVCreateParams
    {
        public string CSVName { get; set; }
        public decimal CSVSizeBytes { get; set; }
        public IEnumerable<DtoStorageNodesPriority> NodesPriority { get; set; }
        public DtoCacheMode CacheMode { get; set; }
        public decimal CacheSizeMb { get; set; }
    }
}
