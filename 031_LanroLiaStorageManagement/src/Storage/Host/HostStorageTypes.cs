using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Storage.Host
{
    /// <summary>
    /// A pool of this host.
    /// </summary>
    public class HostStoragePool : ApplianceStoragePool
    {
        public StorageType Type { get; set; }
    }

    /// <summary>
    /// A physical disk of this host.
    /// </summary>
    public class StorageHostPhysicalDisk : StoragePhysicalDisk
    {
    }

    public class LogicalDevice
    {
    }

    public enum HostStorageType
    {
        Unknown,
    }
}
