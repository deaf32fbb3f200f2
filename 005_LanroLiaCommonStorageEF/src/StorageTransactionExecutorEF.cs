using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using NLog;
using LanroLia.Common.Log;

namespace LanroLia.Common.Storage.EF
{
    /// <summary>
    /// Runs work on a new context inside a database transaction. One piece of work runs at a time per
    /// storage, so concurrent writers do not conflict.
    /// </summary>
    /// <typeparam name="TContext"> EF data base context </typeparam>
    public abstract class StorageTransactionExecutorEF<TContext> where TContext : DbContext
    {
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        protected StorageTransactionExecutorEF(string connectionString)
        {
            ConnectionString = connectionString;
        }

        protected string ConnectionString { get; }

        protected Logger Logger { get; set; } = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// Creates a new context over <see cref="ConnectionString"/>.
        /// </summary>
        protected abstract TContext CreateDbContext();

        /// <summary>
        /// Commits when the action returns, rolls back and rethrows when it throws.
        /// </summary>
        protected void ExecuteInTransaction(Action<TContext> action)
        {
            _lock.Wait();
            try
            {
                using var context = CreateDbContext();
                using var transaction = context.Database.BeginTransaction();
                action(context);
                transaction.Commit();
            }
            finally
            {
                _lock.Release();
            }
        }

        protected async Task<TResult> ExecuteInTransactionAsync<TResult>(Func<TContext, Task<TResult>> action)
        {
            await _lock.WaitAsync();
            try
            {
                await using var context = CreateDbContext();
                await using var transaction = await context.Database.BeginTransactionAsync();
                var result = await action(context);
                await transaction.CommitAsync();
                return result;
            }
            finally
            {
                _lock.Release();
            }
        }
    }
}
