/*
 * Declares delegates for node name and id, hot-spare checks and per-pool virtual disk existence,
 * plus an aggregator that takes a virtual volume and returns one.
 */
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.Storage.Mappers
{
    delegate string GetNodeName();
    delegate string GetNodeId();
    delegate bool IsHotSpareDisk(string diskName);
    delegate bool GetVirtualDisksExistsState(string poolName);
    interface ILunDataAggregator
    {
        StorageVirtualVolume HandleEntity(StorageVirtualVolume storageVolume);
    }
}
