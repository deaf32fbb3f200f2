/*
 * Persists storage volumes as a single JSON string in a DtoVSADataContainer, keyed in
 * IPersistStorage by a fixed UID. GetObject reads and deserializes the record, creating it with an
 * empty list when it is missing; SetObject overwrites it from the given list, and RemoveObject
 * drops it. The two private helpers convert between list and JSON through JsonSerializationHelper
 * and map null to null.
 */
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Utils.Serialization;
using System;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DataProviders
{
    internal class StorageVolumesProviderJson : DataProviderBase<List<DtoPersistStorageVolume>>
    {
        private const string UID = "EC20AFE4-168A-40C5-BEA7-1B1FD6DB34FB";
        private IPersistStorage _persistStorage;
        /// <summary>
        /// Static and reassigned by each constructor, so all instances share whichever logger was
        /// set last.
        /// </summary>
        protected static NLog.ILogger _logger;

        public StorageVolumesProviderJson(IPersistStorage persistStorage) : base(persistStorage)
        {
            _persistStorage = persistStorage;
            _logger = NLog.LogManager.GetCurrentClassLogger();
        }

        protected override List<DtoPersistStorageVolume> GetDefaultObject()
        {
            return new List<DtoPersistStorageVolume>();
        }

        protected override string GetUid() => UID;

        public override List<DtoPersistStorageVolume> GetObject()
        {
            if (_persistStorage == null)
            {
                _logger?.Warn("The persistent storage wasn't found.");
                return null;
            }

            DtoVSADataContainer dataContainer = _persistStorage.LoadObject<DtoVSADataContainer>(GetUid());

            if (dataContainer != null)
            {
                return JsonToObject(dataContainer.Data);
            }
            else
            {
                // The first read on a store without the record saves an empty list, so the next
                // read parses that JSON instead of reaching this branch again.
                List<DtoPersistStorageVolume> storageNodes = GetDefaultObject();
                dataContainer = new DtoVSADataContainer(GetUid(), ObjectToJson(storageNodes));

                _persistStorage?.SaveObject(dataContainer);

                return storageNodes;
            }
        }

        public override void SetObject(List<DtoPersistStorageVolume> dtoClusterBase)
        {
            // A null list is saved as null Data, which a later GetObject returns as null.
            _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), ObjectToJson(dtoClusterBase)));
        }

        public override void RemoveObject(List<DtoPersistStorageVolume> obj)
        {
            _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
        }

        private string ObjectToJson(List<DtoPersistStorageVolume> storagePools)
        {
            if (storagePools == null)
            {
                return null;
            }

            return JsonSerializationHelper.ToJsonNew(storagePools);
        }

        private List<DtoPersistStorageVolume> JsonToObject(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            try
            {
                return JsonSerializationHelper.FromJsonNew<List<DtoPersistStorageVolume>>(data);
            }
            catch (Exception ex)
            {
                // Parse errors are logged and turned into an empty list rather than thrown.
                _logger.Error(ex.Message ?? "");
                _logger.Debug("Stack Trace: " + ex.StackTrace);
                return GetDefaultObject();
            }
        }
    }
}
