/*
 * Keeps the physical-disk list as one JSON string inside a DtoVSADataContainer, stored in
 * IPersistStorage under a fixed UID. GetObject loads and parses that record; when none exists yet,
 * it first saves an empty list so that later loads find one. SetObject serializes the list and
 * overwrites the record, RemoveObject deletes it, and both do nothing when storage is null.
 * ObjectToJson and JsonToObject wrap JsonSerializationHelper and pass null through.
 */
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Utils.Serialization;
using System;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DataProviders
{
    internal class PhysicalDisksProviderJson : DataProviderBase<List<DtoPersistPhysicalDisk>>
    {
        private const string UID = "C5DDE9A7-9041-41C4-A66F-BA3C639E35AC";
        private IPersistStorage _persistStorage;
        /// <summary>
        /// Static, so every constructor call replaces the logger shared by all instances;
        /// JsonToObject uses it without a null check.
        /// </summary>
        protected static NLog.ILogger _logger;

        public PhysicalDisksProviderJson(IPersistStorage persistStorage) : base(persistStorage)
        {
            _persistStorage = persistStorage;
            _logger = NLog.LogManager.GetCurrentClassLogger();
        }

        protected override List<DtoPersistPhysicalDisk> GetDefaultObject()
        {
            return new List<DtoPersistPhysicalDisk>();
        }

        protected override string GetUid() => UID;

        public override List<DtoPersistPhysicalDisk> GetObject()
        {
            // With no storage the result is null, not an empty list, so callers get a different
            // value than they would from a store that holds no disks.
            if (_persistStorage == null)
            {
                _logger?.Warn("The persistent storage wasn't found.");
                return null;
            }

            DtoVSADataContainer dataContainer = _persistStorage.LoadObject<DtoVSADataContainer>(GetUid());

            if (dataContainer != null)
            {
                // Null or empty Data gives null, while Data that fails to parse gives an empty
                // list.
                return JsonToObject(dataContainer.Data);
            }
            else
            {
                List<DtoPersistPhysicalDisk> storageNodes = GetDefaultObject();
                dataContainer = new DtoVSADataContainer(GetUid(), ObjectToJson(storageNodes));

                _persistStorage?.SaveObject(dataContainer);

                return storageNodes;
            }
        }

        public override void SetObject(List<DtoPersistPhysicalDisk> dtoClusterBase)
        {
            _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), ObjectToJson(dtoClusterBase)));
        }

        /// <summary>
        /// The argument is not used; the whole record under the UID is deleted.
        /// </summary>
        public override void RemoveObject(List<DtoPersistPhysicalDisk> obj)
        {
            _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
        }

        private string ObjectToJson(List<DtoPersistPhysicalDisk> storagePools)
        {
            if (storagePools == null)
            {
                return null;
            }

            return JsonSerializationHelper.ToJsonNew(storagePools);
        }

        private List<DtoPersistPhysicalDisk> JsonToObject(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            try
            {
                return JsonSerializationHelper.FromJsonNew<List<DtoPersistPhysicalDisk>>(data);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message ?? "");
                _logger.Debug("Stack Trace: " + ex.StackTrace);
                return GetDefaultObject();
            }
        }
    }
}
