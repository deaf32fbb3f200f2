/*
 * Contract for persisting storage manager state in four sets: storage nodes, storage pools,
 * physical disks and storage volumes. Nodes load through a callback invoked once per node and save
 * from SwStorageNode objects; the other three sets load and save as whole DTO lists.
 */
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage;
using System;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DataProviders.StorageProviderStrategy
{
    internal interface IStorageManagerDataProvider
    {
        void TryLoadStorageNodesDataFromStorage(Action<DtoCreationStorageNode> addNodeAction);
        void TrySaveStorageNodesDataToStorage(List<SwStorageNode> storageNodes);
        /// <summary>
        /// Returns SwStorageNode objects built from stored node data, given a raw byte buffer.
        /// </summary>
        List<SwStorageNode> GetStorageData(byte[] dataRaw);

        List<DtoPersistStoragePool> TryLoadStoragePoolsDataFromPersistStorage();
        void TrySaveStoragePoolsDataToPersistStorage(List<DtoPersistStoragePool> storagePools);

        List<DtoPersistPhysicalDisk> TryLoadPhysicalDisksDataFromPersistStorage();
        void TrySavePhysicalDisksDataToPersistStorage(List<DtoPersistPhysicalDisk> physicalDisks);

        List<DtoPersistStorageVolume> TryLoadStorageVolumesFromPersistStorage();
        void TrySaveStorageVolumesToPersistStorage(List<DtoPersistStorageVolume> storageVolumes);
    }
}
