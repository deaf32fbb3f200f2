/*
 * Asynchronous persistence of pool records. Add and update take a whole DtoPersistStoragePool,
 * while removal and disk changes identify the pool by name.
 */
using LanroLia.Storage.Management.DTO;


namespace LanroLia.Storage.Management.DataProviders;

public interface IPoolPersistProvider
{
    Task<IEnumerable<DtoPersistStoragePool>> GetPoolsAsync();

    Task AddPool(DtoPersistStoragePool pool);

    Task RemovePool(string poolName);

    Task UpdatePool(DtoPersistStoragePool pool);

    Task AddDisksToPool(string name, List<DtoPersistStorageDisk> disk);

    Task RemoveDisksFromPool(string poolName, List<DtoPersistStorageDisk> disks);
}
