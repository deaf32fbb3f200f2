/*
 * Takes physical disks as StoragePhysicalDisk entities for update and reads disks back as
 * DtoPhysicalDisk objects.
 */
using PluginPersist.Entities;
using LanroLia.Storage.Management.DTO;


namespace LanroLia.Storage.Management.DataProviders
{
    internal interface IDiskPersistProvider
    {
        void UpdateDisks(List<StoragePhysicalDisk> physicalDisks);
        IEnumerable<DtoPhysicalDisk> GetDisks();
    }
}
