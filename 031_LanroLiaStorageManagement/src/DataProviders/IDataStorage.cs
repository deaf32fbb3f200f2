/*
 * Unit of work that gives typed repositories, a transaction and an asynchronous save that returns
 * an int.
 */
namespace LanroLia.Storage.Management.DataProviders;

public interface IDataStorage
{
    Task<ITransaction> BeginTransactionAsync();
    IRepository<T> GetRepository<T>() where T : class;
    Task<int> SaveChangesAsync();
}
