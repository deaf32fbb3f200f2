/*
 * Runs work while holding a SemaphoreSlim, so callers sharing one semaphore take turns. Each
 * method waits first and then runs the work inside try/finally, so every successful wait is
 * followed by exactly one Release, even when the work throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanroLia.Library.Utils
{
    /// <summary>
    /// Runs an action while holding the semaphore; the semaphore is released even when the action throws.
    /// </summary>
    public static class SemaphoreSlimExtensions
    {
        public static T Execute<T>(this SemaphoreSlim semaphore, Func<T> action)
        {
            // The wait stays outside the try: if the wait itself throws, nothing was taken and
            // nothing is released.
            semaphore.Wait();
            try
            {
                return action();
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Only the wait is asynchronous; the action itself then runs synchronously on the thread
        /// that resumed.
        /// </summary>
        public static async Task ExecuteAsync(this SemaphoreSlim semaphore, Action action)
        {
            await semaphore.WaitAsync();
            try
            {
                action();
            }
            finally
            {
                semaphore.Release();
            }
        }

        public static async Task ExecuteAsync(this SemaphoreSlim semaphore, Func<Task> action)
        {
            await semaphore.WaitAsync();
            try
            {
                // Awaiting here keeps the semaphore held until the returned task completes, not
                // just until the task is handed back.
                await action();
            }
            finally
            {
                semaphore.Release();
            }
        }

        public static async Task<T> ExecuteAsync<T>(this SemaphoreSlim semaphore, Func<Task<T>> action)
        {
            await semaphore.WaitAsync();
            try
            {
                return await action();
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Runs the action only when the semaphore is free at once; false when it was taken.
        /// </summary>
        public static async Task<bool> ExecuteIfNotLockedAsync(this SemaphoreSlim semaphore, Func<Task> action)
        {
            // A zero timeout makes WaitAsync answer at once, so a busy semaphore skips the action
            // instead of queuing for it.
            if (!await semaphore.WaitAsync(0))
                return false;
            try
            {
                await action();
                return true;
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}
