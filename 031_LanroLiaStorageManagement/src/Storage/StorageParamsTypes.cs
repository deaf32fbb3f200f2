/*
 * Simple parameter and result holders for virtual-volume deletion and editing, partner details,
 * and storage usage; the synchronization-state class is empty.
 */
namespace LanroLia.Storage.Management.Storage
{
    public class VirtualVolumeDeleteParams
    {
        public string VirtualVolumeName { get; set; }
    }

    public class VirtualVolumeEditParams
    {
        public string DiskId { get; set; }
        public string Name { get; set; }
        public decimal NewSizeBytes { get; set; }
    }

    public class VirtualVolumePartnerInfo
    {
        public string Ip { get; set; }
        public string Target { get; set; }
        public string NodeId { get; set; }
    }

    public class SynchronizationState
    {
    }

    /// <summary>
    /// Storage capacity in use, in bytes.
    /// </summary>
    public class StorageUsage
    {
        /// <summary>
        /// Filled by GetStorageUsage as the sum of volume sizes; it is 0 when there is no host
        /// storage.
        /// </summary>
        public long Used { get; set; }
    }
}
