/*
 * Runs a delegate while holding a write or read lock, releasing the lock in finally so it is freed
 * even when the delegate throws.
 */
namespace LanroLia.Utils;

public static class ReaderWriterLockSlimExtension
{
    public static void ExecuteInWriteLock(this ReaderWriterLockSlim syncLocker, Action action)
    {
        // The lock is entered before the try, so a failed enter does not lead to releasing a lock
        // that is not held.
        syncLocker.EnterWriteLock();
        try
        {
            action();
        }
        finally
        {
            syncLocker.ExitWriteLock();
        }
    }

    public static T ExecuteInWriteLock<T>(this ReaderWriterLockSlim syncLocker, Func<T> action)
    {
        syncLocker.EnterWriteLock();
        try
        {
            return action();
        }
        finally
        {
            syncLocker.ExitWriteLock();
        }
    }

    public static T ExecuteInReadLock<T>(this ReaderWriterLockSlim syncLocker, Func<T> command)
    {
        syncLocker.EnterReadLock();
        try
        {
            return command();
        }
        finally
        {
            syncLocker.ExitReadLock();
        }
    }
}
