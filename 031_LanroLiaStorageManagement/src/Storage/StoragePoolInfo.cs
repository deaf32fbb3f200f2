/*
 * Identifies a storage pool by name, mount point and owning user. Each value defaults to an empty
 * string.
 */
namespace LanroLia.Storage.Management.Storage
{
    internal class StoragePoolInfo
    {
        public string PoolName { get; set; } = string.Empty;
        public string MountPoint { get; set; } = string.Empty;
        public string OwnerName { get; set; } = string.Empty;
    }
}
