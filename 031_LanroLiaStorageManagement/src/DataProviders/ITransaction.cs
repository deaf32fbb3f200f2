/*
 * Transaction handle committed or rolled back asynchronously. Because it is IDisposable, it can be
 * scoped with a using statement.
 */
using System;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.DataProviders;

public interface ITransaction: IDisposable
{
    Task CommitAsync();
    Task RollbackAsync();
}
