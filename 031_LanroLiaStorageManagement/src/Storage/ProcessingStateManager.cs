using System.Threading;
using LanroLia.Library.Utils.Exceptions;
using LanroLia.Storage.Management.OperationsMessages;

namespace LanroLia.Storage.Management.Storage
{
    /// <summary>
    /// Lets one operation at a time work on an object, named by its key. A second operation on a
    /// busy key throws ObjectAlreadyInProgressException, or waits for the first to end when
    /// waitIfBusy is set.
    /// </summary>
    internal class ProcessingStateManager
    {
        private readonly HashSet<string> _keysInProgress = new HashSet<string>();

        public T RunOperation<T>(string key, bool waitIfBusy, Func<T> operation)
        {
            return RunOperation(key, key, waitIfBusy, operation);
        }

        public T RunOperation<T>(string displayName, string key, bool waitIfBusy, Func<T> operation)
        {
            lock (_keysInProgress)
            {
                while (_keysInProgress.Contains(key))
                {
                    if (!waitIfBusy)
                    {
                        throw new ObjectAlreadyInProgressException(
                            string.Format(ErrorMessages.ERR_MSG_ANOTHER_OPERATION_ON_OBJECT_IN_PROGRESS, displayName), key);
                    }

                    Monitor.Wait(_keysInProgress);
                }

                _keysInProgress.Add(key);
            }

            try
            {
                return operation();
            }
            finally
            {
                lock (_keysInProgress)
                {
                    _keysInProgress.Remove(key);
                    Monitor.PulseAll(_keysInProgress);
                }
            }
        }
    }
}
