/*
 * Implements IStorageManagerDataProvider on top of four JSON providers that share one
 * IPersistStorage, one each for storage nodes, pools, physical disks and volumes. Stored
 * DtoCommonStorageNode records either go to the caller's add callback as DtoCreationStorageNode or
 * become SwStorageNode objects built with the name resolver; saving goes back through
 * SwStorageNode.GetDto. Load methods log and rethrow on failure, while save methods log and
 * swallow the exception, so a failed save shows only in the log. Saving physical disks merges with
 * the stored disks instead of overwriting them.
 */
using NLog;
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Storage.Management.DataProviders.StorageProviderStrategy.JsonProvider
{
    public class JsonFormatDataProvider : IStorageManagerDataProvider
    {
        private StorageNodesProviderJson _storageNodesProvider;
        private StoragePoolsProviderJson _storagePoolsProvider;
        private PhysicalDisksProviderJson _physicalDisksProvider;
        private StorageVolumesProviderJson _storageVolumesProvider;

        /// <summary>
        /// Used only when building SwStorageNode objects in GetStorageData.
        /// </summary>
        private IStorageNodeNameResolver _storageNodeNameResolver;
        private ILogger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// All four providers receive the same storage instance. When that storage is null, the
        /// pool, disk and volume providers return null from loads and skip saves.
        /// </summary>
        public JsonFormatDataProvider(IPersistStorage storage, IStorageNodeNameResolver storageNodeNameResolver)
        {
            _storageNodesProvider = new StorageNodesProviderJson(storage);
            _storagePoolsProvider = new StoragePoolsProviderJson(storage);
            _physicalDisksProvider = new PhysicalDisksProviderJson(storage);
            _storageVolumesProvider = new StorageVolumesProviderJson(storage);

            _storageNodeNameResolver = storageNodeNameResolver;
        }

        /// <summary>
        /// Explicit interface member, reachable only through an IStorageManagerDataProvider
        /// reference. It calls addNode once per stored node and does nothing when the provider
        /// returns null. The InterfaceType cast and the DtoSyncInterface creation sit in a deferred
        /// Select, so they run when the consumer enumerates SyncInterfaces, outside this try block.
        /// </summary>
        void IStorageManagerDataProvider.TryLoadStorageNodesDataFromStorage(Action<DtoCreationStorageNode> addNode)
        {
            try
            {
                _logger.Debug($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TryLoadStorageNodesDataFromStorage)}. Try load data from database");

                List<DtoCommonStorageNode> sn = _storageNodesProvider.GetObject();
                if (sn != null)
                {
                    _logger.Info($"Storage nodes found in database: {sn.Count}");
                    foreach (var item in sn)
                    {
                        addNode(new DtoCreationStorageNode()
                        {
                            Username = item.Username,
                            Id = item.Id,
                            Ip = item.Ip,
                            Login = item.Login,
                            Password = item.Password,
                            Port = item.Port,
                            Type = item.Type,
                            SyncInterfaces = item.SyncInterfaces.Select(p => new DtoSyncInterface((DtoSyncInterfaceType)p.InterfaceType, p.Ip)),
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TryLoadStorageNodesDataFromStorage)}. Loading storage nodes data from storage failed: {ex.Message}");
                _logger.Trace($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TryLoadStorageNodesDataFromStorage)}. Stack Trace: {ex.StackTrace}");
                // Rethrown after logging, so a failure stops the load; nodes already handed to
                // addNode stay with the caller.
                throw;
            }
        }

        /// <summary>
        /// Converts each SwStorageNode with GetDto and replaces the stored list as a whole. A null
        /// list or a failing GetDto is logged and swallowed, so nothing is written and the caller
        /// is not told.
        /// </summary>
        void IStorageManagerDataProvider.TrySaveStorageNodesDataToStorage(List<SwStorageNode> storageNodes)
        {
            try
            {
                _logger.Info($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySaveStorageNodesDataToStorage)}. Saving storage nodes data to storage started");
                _storageNodesProvider.SetObject(storageNodes.Select(s => s.GetDto()).ToList());
                _logger.Info($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySaveStorageNodesDataToStorage)}. Saving storage nodes data to storage finished successfully");
            }
            catch(Exception ex)
            {
                _logger.Error($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySaveStorageNodesDataToStorage)}. Saving storage nodes data to storage failed: {ex.Message}");
                _logger.Debug($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySaveStorageNodesDataToStorage)}. Stack Trace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// The dataRaw argument is never read; nodes always come from the JSON provider. There is
        /// no try block here, so provider errors reach the caller, and a null result yields an
        /// empty list.
        /// </summary>
        List<SwStorageNode> IStorageManagerDataProvider.GetStorageData(byte[] dataRaw)
        {
            var data = _storageNodesProvider.GetObject();
            var storageNode = new List<SwStorageNode>();
            if (data != null)
            {
                foreach (var item in data)
                {
                    // The resolver and the stored Type pass straight to each node, and the sync
                    // interfaces again go through a deferred Select.
                    SwStorageNode node = new SwStorageNode(
                        item.Id, item.Ip, item.Port, item.Login, item.Password,
                        item.SyncInterfaces.Select(sf => new SyncInterface((DtoSyncInterfaceType)sf.InterfaceType, sf.Ip)),
                        _storageNodeNameResolver, item.Type);

                    storageNode.Add(node);
                }
            }
            return storageNode;
        }

        /// <summary>
        /// Returns the provider's result unchanged: null without storage or when stored Data is
        /// empty, and an empty list on first use or for unreadable JSON.
        /// </summary>
        public List<DtoPersistStoragePool> TryLoadStoragePoolsDataFromPersistStorage()
        {
            try
            {
                _logger.Debug($"TryLoadStoragePoolsDataFromPersistStorage Try load data from database");

                return _storagePoolsProvider.GetObject();
            }
            catch (Exception ex)
            {
                _logger.Error($"TryLoadStoragePoolsDataFromPersistStorage. Loading storage nodes data from storage failed: {ex.Message}");
                _logger.Trace($"TryLoadStoragePoolsDataFromPersistStorage. Stack Trace: {ex.StackTrace}");
                throw;
            }
        }

        /// <summary>
        /// Replaces the stored pools with the given list. Errors are logged and swallowed, so a
        /// failed save leaves the old record in place and the method still returns normally.
        /// </summary>
        public void TrySaveStoragePoolsDataToPersistStorage(List<DtoPersistStoragePool> storagePools)
        {
            try
            {
                _logger.Info($"TrySaveStoragePoolsDataToPersistStorage. Saving storage pools data to storage ...");
                _storagePoolsProvider.SetObject(storagePools);
            }
            catch (Exception ex)
            {
                _logger.Error($"TrySaveStoragePoolsDataToPersistStorage. Saving storage poolss data to storage failed: {ex.Message}");
                _logger.Trace($"TrySaveStoragePoolsDataToPersistStorage. Stack Trace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Also called from TrySavePhysicalDisksDataToPersistStorage, whose catch absorbs the
        /// exception this method rethrows.
        /// </summary>
        public List<DtoPersistPhysicalDisk> TryLoadPhysicalDisksDataFromPersistStorage()
        {
            try
            {
                _logger.Debug($"TryLoadPhysicalDisksDataFromPersistStorage Try load data from database");

                return _physicalDisksProvider.GetObject();
            }
            catch (Exception ex)
            {
                _logger.Error($"TryLoadPhysicalDisksDataFromPersistStorage. Loading data from persist storage failed: {ex.Message}");
                _logger.Trace($"TryLoadPhysicalDisksDataFromPersistStorage. Stack Trace: {ex.StackTrace}");
                throw;
            }
        }

        /// <summary>
        /// Merges with the saved disks rather than replacing them. New entries come first, so on
        /// a duplicate Name and PartitionUuid the new entry replaces the saved one. Example: saved
        /// {sda,u1} and new {sda,u1},{sdb,u2} gives {sda,u1 new},{sdb,u2}.
        /// </summary>
        public void TrySavePhysicalDisksDataToPersistStorage(List<DtoPersistPhysicalDisk> physicalDisks)
        {
            try
            {
                _logger.Debug($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySavePhysicalDisksDataToPersistStorage)}. Saving data to persist storage ...");
                // Union first drops duplicates under the disk type's default equality, then
                // GroupBy keys on Name plus PartitionUuid. A stored disk that is missing from
                // physicalDisks is kept. If the load returns null because there is no storage, or
                // physicalDisks is null, Union throws ArgumentNullException; the catch logs it and
                // nothing is saved.
                var physicalDisksNew = physicalDisks
                    .Union(TryLoadPhysicalDisksDataFromPersistStorage())
                    .GroupBy(item => new { item.Name, item.PartitionUuid })
                    .Select(group => group.First()) //select first item of each group
                    .ToList();

                _physicalDisksProvider.SetObject(physicalDisksNew);
                _logger.Debug($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySavePhysicalDisksDataToPersistStorage)}. Saved data to persist storage");
            }
            catch (Exception ex)
            {
                _logger.Error($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySavePhysicalDisksDataToPersistStorage)}. Save data to persist storage failed: {ex.Message}");
                _logger.Debug($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySavePhysicalDisksDataToPersistStorage)}. Stack Trace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Follows the same result rules as the pool load; exceptions are logged and rethrown.
        /// </summary>
        public List<DtoPersistStorageVolume> TryLoadStorageVolumesFromPersistStorage()
        {
            try
            {
                _logger.Debug($"TryLoadStorageVolumesFromPersistStorage Try load data from database");

                return _storageVolumesProvider.GetObject();
            }
            catch (Exception ex)
            {
                _logger.Error($"TryLoadStorageVolumesFromPersistStorage. Loading data from persist storage failed: {ex.Message}");
                _logger.Trace($"TryLoadStorageVolumesFromPersistStorage. Stack Trace: {ex.StackTrace}");
                throw;
            }
        }

        /// <summary>
        /// Overwrites the stored volumes rather than merging, unlike the disk save. A null list is
        /// stored as null Data, which the next load returns as null; exceptions are logged and
        /// swallowed.
        /// </summary>
        public void TrySaveStorageVolumesToPersistStorage(List<DtoPersistStorageVolume> storageVolumes)
        {
            try
            {
                _logger.Debug($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySaveStorageVolumesToPersistStorage)}. Saving data to persist storage ...");
                _storageVolumesProvider.SetObject(storageVolumes);
                _logger.Debug($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySaveStorageVolumesToPersistStorage)}. Saved data to persist storage");
            }
            catch (Exception ex)
            {
                _logger.Error($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySaveStorageVolumesToPersistStorage)}. Save data to persist storage failed: {ex.Message}");
                _logger.Debug($"{nameof(JsonFormatDataProvider)}::{nameof(IStorageManagerDataProvider.TrySaveStorageVolumesToPersistStorage)}. Stack Trace: {ex.StackTrace}");
            }
        }
    }
}
