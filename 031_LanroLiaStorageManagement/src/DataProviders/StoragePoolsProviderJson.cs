/*
 * Stores the storage-pool list in IPersistStorage as JSON wrapped in a DtoVSADataContainer under a
 * fixed UID. Reading goes through GetObject, LoadObject and JsonToObject; writing goes through
 * SetObject, ObjectToJson and SaveObject, and each write replaces the whole record. The first
 * GetObject on a store without the record writes an empty list, so the record exists from then on.
 */
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Utils.Serialization;
using System;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DataProviders
{
    internal class StoragePoolsProviderJson : DataProviderBase<List<DtoPersistStoragePool>>
    {
        private const string UID = "27c3a25a-fc06-40db-92a7-a29e10da0d2e";
        private IPersistStorage _persistStorage;
        /// <summary>
        /// Instance field set at construction, unlike the static logger of the disk and volume
        /// providers.
        /// </summary>
        private NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public StoragePoolsProviderJson(IPersistStorage persistStorage) : base(persistStorage)
        {
            _persistStorage = persistStorage;
        }

        protected override List<DtoPersistStoragePool> GetDefaultObject()
        {
            return new List<DtoPersistStoragePool>();
        }

        public override List<DtoPersistStoragePool> GetObject()
        {
            // With no storage the result is null, which callers must handle separately from an
            // empty list.
            if (_persistStorage == null)
            {
                _logger?.Warn("The persistent storage wasn't found.");
                return null;
            }

            DtoVSADataContainer dataContainer = _persistStorage.LoadObject<DtoVSADataContainer>(GetUid());

            if (dataContainer != null)
            {
                // Three outcomes: the parsed list, null when Data is null or empty, or a fresh
                // empty list when parsing throws.
                return JsonToObject(dataContainer.Data);
            }
            else
            {
                List<DtoPersistStoragePool> storageNodes = GetDefaultObject();
                dataContainer = new DtoVSADataContainer(GetUid(), ObjectToJson(storageNodes));

                _persistStorage?.SaveObject(dataContainer);

                return storageNodes;
            }
        }

        public override void SetObject(List<DtoPersistStoragePool> dtoClusterBase)
        {
            _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), ObjectToJson(dtoClusterBase)));
        }

        public override void RemoveObject(List<DtoPersistStoragePool> obj)
        {
            // Deletes the record by UID, whatever list is passed in.
            _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
        }

        private string ObjectToJson(List<DtoPersistStoragePool> storagePools)
        {
            if (storagePools == null)
            {
                return null;
            }

            return JsonSerializationHelper.ToJsonNew(storagePools);
        }

        private List<DtoPersistStoragePool> JsonToObject(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            try
            {
                return JsonSerializationHelper.FromJsonNew<List<DtoPersistStoragePool>>(data);
            }
            catch (Exception ex)
            {
                // The error is logged, not rethrown, so corrupt JSON reads as an empty pool list.
                _logger.Error(ex.Message ?? "");
                _logger.Debug("Stack Trace: " + ex.StackTrace);
                return GetDefaultObject();
            }
        }

        protected override string GetUid() => UID;
    }
}
