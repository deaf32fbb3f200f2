/*
 * Contract for building lists of HostStoragePool from raw host text and known physical disks, with
 * one builder each for MD, ZFS, hardware and single-disk storage. The MD and ZFS builders are
 * asynchronous and also receive an IHostComponent. The hardware and single-disk builders are
 * synchronous and need only a storage path and the disk list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Storage.Management.HostComponent;
using LanroLia.Storage.Management.Storage.Host;

namespace LanroLia.Storage.Management.DTO;

internal interface IHostStoragePoolConverter
{
    ValueTask<List<HostStoragePool>> BuildMDPoolsAsync(string input, string statsresult, List<StorageHostPhysicalDisk> physicalDisks, IHostComponent hostComponent);

    /// <summary>
    /// Unlike the MD builder, this one takes two disk lists, disks and alldisks, next to the pool
    /// listing and status texts.
    /// </summary>
    ValueTask<List<HostStoragePool>> BuildZFSPoolsAsync(string input, string statusinput, List<StorageHostPhysicalDisk> disks, List<StorageHostPhysicalDisk> alldisks, IHostComponent hostComponent);

    List<HostStoragePool> BuildHardwarePools(string storagePath, List<StorageHostPhysicalDisk> physicalDisks);

    List<HostStoragePool> BuildSingleDisksPools(string storagePath, List<StorageHostPhysicalDisk> physicalDisks);
}
