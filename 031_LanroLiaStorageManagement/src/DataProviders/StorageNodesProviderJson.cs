/*
 * Reads and writes the list of storage nodes as JSON inside one data container stored under a
 * fixed id. A read gives null when there is no storage or when the stored data is empty, and an
 * empty list when no container exists.
 */
using LanroLia.Common.DTO;
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;
using LanroLia.Utils.Serialization;

namespace LanroLia.Storage.Management.DataProviders
{
    /// <summary>
    /// Keeps the storage nodes as one JSON record of the persistent storage.
    /// </summary>
    internal class StorageNodesProviderJson : DataProviderBase<List<DtoCommonStorageNode>>
    {
        private const string UID = "5b0d6b1e-3c55-4a55-9a6f-6a3f2f2b8e41";
        private IPersistStorage _persistStorage;
        private NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public StorageNodesProviderJson(IPersistStorage persistStorage) : base(persistStorage)
        {
            _persistStorage = persistStorage;
        }

        protected override List<DtoCommonStorageNode> GetDefaultObject()
        {
            return new List<DtoCommonStorageNode>();
        }

        public override List<DtoCommonStorageNode> GetObject()
        {
            // With no storage, reads return null and writes and removals do nothing.
            if (_persistStorage == null)
            {
                _logger?.Warn("The persistent storage wasn't found.");
                return null;
            }

            DtoVSADataContainer dataContainer = _persistStorage.LoadObject<DtoVSADataContainer>(GetUid());
            if (dataContainer == null)
            {
                return GetDefaultObject();
            }

            // Saving null leaves a container with empty data, so after SetObject(null) the next
            // read returns null, not an empty list.
            return string.IsNullOrEmpty(dataContainer.Data)
                ? null
                : JsonSerializationHelper.FromJsonNew<List<DtoCommonStorageNode>>(dataContainer.Data);
        }

        public override void SetObject(List<DtoCommonStorageNode> storageNodes)
        {
            _persistStorage?.SaveObject(new DtoVSADataContainer(GetUid(), storageNodes == null ? null : JsonSerializationHelper.ToJsonNew(storageNodes)));
        }

        public override void RemoveObject(List<DtoCommonStorageNode> obj)
        {
            // The argument is not used; the whole record under the id is removed.
            _persistStorage?.RemoveObject<DtoVSADataContainer>(GetUid());
        }

        protected override string GetUid() => UID;
    }
}
