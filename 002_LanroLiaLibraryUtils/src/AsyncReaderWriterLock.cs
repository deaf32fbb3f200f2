namespace LanroLia.Library.Utils;

using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A thread-safe asynchronous reader-writer lock.
/// Allows multiple concurrent readers or a single exclusive writer.
/// </summary>
public sealed class AsyncReaderWriterLock
{
    private readonly SemaphoreSlim _resourceLock = new(1, 1); // Controls access to the resource.
    private readonly SemaphoreSlim _readerCountLock = new(1, 1); // Protects the reader count.

    /// <summary>
    /// This is changed only while holding _readerCountLock.
    /// </summary>
    private int _readerCount = 0; // Tracks the number of active readers.

    /// <summary>
    /// Executes a reader action asynchronously with read lock guarantees.
    /// </summary>
    /// <param name="action">Reader action to execute.</param>
    /// <returns>A task representing the completion of the action.</returns>
    public async Task ExecuteReaderAsync(Func<Task> action)
    {
        await EnterReaderAsync();
        try
        {
            await action();
        }
        finally
        {
            // This runs in finally so a failing action still decrements the count. Otherwise the
            // count never reaches zero and writers wait forever.
            await ExitReaderAsync();
        }
    }

    /// <summary>
    /// Executes a reader action asynchronously with a result.
    /// </summary>
    /// <param name="action">Reader action to execute.</param>
    /// <returns>A task representing the result of the action.</returns>
    public async Task<T> ExecuteReaderAsync<T>(Func<Task<T>> action)
    {
        await EnterReaderAsync();
        try
        {
            return await action();
        }
        finally
        {
            await ExitReaderAsync();
        }
    }

    /// <summary>
    /// Executes a writer action asynchronously with write lock guarantees.
    /// </summary>
    /// <param name="action">Writer action to execute.</param>
    /// <returns>A task representing the completion of the action.</returns>
    public Task ExecuteWriterAsync(Func<Task> action) => _resourceLock.ExecuteAsync(action);

    /// <summary>
    /// Executes a writer action asynchronously with a result.
    /// </summary>
    /// <param name="action">Writer action to execute.</param>
    /// <returns>A task representing the result of the action.</returns>
    public Task<T> ExecuteWriterAsync<T>(Func<Task<T>> action) => _resourceLock.ExecuteAsync<T>(action);

    /// <summary>
    /// Enters the reader lock, waiting for writers to finish if necessary.
    /// </summary>
    private async Task EnterReaderAsync()
    {
        await _readerCountLock.WaitAsync();
        _readerCount++;
        // If this is the first reader, wait for the resource lock.
        if (_readerCount == 1)
        {
            // The first reader takes the resource lock on behalf of every reader that follows.
            // Because _readerCountLock is still held during this wait, later readers also queue
            // here, so no reader runs while a writer holds the lock.
            await _resourceLock.WaitAsync();
        }
        _readerCountLock.Release();
    }

    /// <summary>
    /// Exits the reader lock, releasing the resource lock if needed.
    /// </summary>
    private async Task ExitReaderAsync()
    {
        await _readerCountLock.WaitAsync();
        // With three readers the count goes 3, 2, 1, 0, and only the last exit frees writers.
        _readerCount--;
        if (_readerCount == 0)
        {
            // The last reader out releases the lock, which may not be the reader that took it.
            // SemaphoreSlim has no owning thread, so this release is allowed.
            _resourceLock.Release();
        }
        _readerCountLock.Release();
    }
}
