/*
 * Factory whose Create call returns an IDataStorage.
 */
using LanroLia.Storage.Management.DataProviders;

namespace LanroLia.Storage.Management.DataProviders.PoolProvider
{
    public interface IDataStorageFactory
    {
        IDataStorage Create();
    }
}
