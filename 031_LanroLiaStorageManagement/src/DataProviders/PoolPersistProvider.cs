/*
 * Stores the pool list as one record and applies each add, remove or update as a load, modify and
 * save cycle under one lock, so concurrent edits through this instance are not lost between the
 * read and the write. The Task-returning methods do their work synchronously and return a
 * completed task.
 */
using LanroLia.Common.Storage;
using LanroLia.Storage.Management.DTO;

namespace LanroLia.Storage.Management.DataProviders
{
    /// <summary>
    /// The pools of the local node with the disks they were made of, kept in the persist storage by pool name.
    /// </summary>
    internal class PoolPersistProvider : IPoolPersistProvider
    {
        private readonly StoragePoolsProviderJson _pools;
        private readonly object _syncObj = new object();

        public PoolPersistProvider(IPersistStorage persistStorage)
        {
            _pools = new StoragePoolsProviderJson(persistStorage);
        }

        public Task<IEnumerable<DtoPersistStoragePool>> GetPoolsAsync() => Task.FromResult<IEnumerable<DtoPersistStoragePool>>(_pools.GetObject() ?? new List<DtoPersistStoragePool>());

        public Task AddPool(DtoPersistStoragePool pool) => Change(pools => pools.Add(pool));

        public Task RemovePool(string poolName) => Change(pools => pools.RemoveAll(p => p.Name == poolName));

        /// <summary>
        /// The pool must already be stored. When no name matches, FindIndex yields -1 and the
        /// indexer throws before anything is saved.
        /// </summary>
        public Task UpdatePool(DtoPersistStoragePool pool) => Change(pools => pools[pools.FindIndex(p => p.Name == pool.Name)] = pool);

        /// <summary>
        /// First throws when no pool has the name. The disks are appended as given, so ids already
        /// in the pool are added again.
        /// </summary>
        public Task AddDisksToPool(string name, List<DtoPersistStorageDisk> disk) => Change(pools => pools.First(p => p.Name == name).AllDiskWithInfo.AddRange(disk));

        public Task RemoveDisksFromPool(string poolName, List<DtoPersistStorageDisk> disks) =>
            Change(pools => pools.First(p => p.Name == poolName).AllDiskWithInfo.RemoveAll(d => disks.Any(x => x.Id == d.Id)));

        /// <summary>
        /// If the change throws, nothing is saved and the exception comes from the call itself, not
        /// through the returned task.
        /// </summary>
        private Task Change(Action<List<DtoPersistStoragePool>> change)
        {
            lock (_syncObj)
            {
                List<DtoPersistStoragePool> pools = _pools.GetObject() ?? new List<DtoPersistStoragePool>();
                change(pools);
                _pools.SetObject(pools);
            }
            return Task.CompletedTask;
        }
    }
}
