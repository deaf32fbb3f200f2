/*
 * Declares a by-ref delegate and a strategy interface that fill a physical disk's data.
 */
using LanroLia.Storage.Management.Storage.Host;

namespace LanroLia.Storage.Management.Converters.PhysicalDisk;

internal delegate void FillDiskAdditionalDataDelegate(ref StorageHostPhysicalDisk disk);

internal interface IFillDiskStrategy
{
    void FillHardwareDiskData(ref StorageHostPhysicalDisk diskReference, bool diskUsed);
}
