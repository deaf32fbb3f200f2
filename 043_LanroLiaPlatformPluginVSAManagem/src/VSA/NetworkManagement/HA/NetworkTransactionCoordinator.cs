/*
 * Keeps the set of in-flight network validation transactions and stops two of them from claiming
 * the same adapter. CreateTransaction builds a transaction and registers it under _syncObj only if
 * none of its adapter ids appear in an active one. It then starts a timer that ends the
 * transaction after the configured lifetime. EndTransaction removes the transaction and cancels
 * that timer, and all list access goes through the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Common.Log;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    internal class NetworkTransactionCoordinator : INetworkTransactionCoordinator
    {
        /// <summary>
        /// 150000 ms is two and a half minutes.
        /// </summary>
        private const int DefaultTransactionLifetimeMs = 150000;

        private readonly int _transactionLifetimeMs;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly object _syncObj = new object();
        private readonly List<ValidationTransaction> _activeTransactions = new List<ValidationTransaction>();

        /// <summary>
        /// The value goes straight to Task.Delay, so -1 means the timer never fires and values
        /// below -1 make registration throw.
        /// </summary>
        public NetworkTransactionCoordinator(int transactionLifetimeMs)
        {
            _transactionLifetimeMs = transactionLifetimeMs;
        }

        public NetworkTransactionCoordinator() : this(DefaultTransactionLifetimeMs)
        {
        }

        public ValidationTransaction CreateTransaction(IEnumerable<DtoNetworkAdapter> initialAdaptersSettings)
        {
            _logger.Info("Create transaction.");
            var newTransaction = ValidationTransaction.Create(initialAdaptersSettings);
            // Registration may throw InvalidOperationException, in which case the new transaction
            // is discarded and not returned.
            SaveTransactionIfPossible(newTransaction);
            return newTransaction;
        }

        public ValidationTransaction GetTransaction(string transactionId)
        {
            lock (_syncObj)
            {
                return _activeTransactions.FirstOrDefault(p => p.Id == transactionId);
            }
        }

        public void EndTransaction(string transactionId)
        {
            lock (_syncObj)
            {
                var transaction = _activeTransactions.FirstOrDefault(p => p.Id == transactionId);
                if (transaction == null)
                {
                    return;
                }
                
                // Cancelling after removal ends the pending delay. Its continuation still runs and
                // calls EndTransaction again, which finds no entry and returns at the null check.
                _activeTransactions.RemoveAll(p => p.Id == transactionId);
                transaction.CancellationTokenSource.Cancel();
            }
        }

        private void SaveTransactionIfPossible(ValidationTransaction transaction)
        {
            lock (_syncObj)
            {
                if (!CanCreateTransaction(transaction))
                {
                    throw new InvalidOperationException("In the current implementation, one transaction is available");
                }
                
                _activeTransactions.Add(transaction);
                StartAutoRemoveTransactionWithoutActivityScheduler(transaction);
            }
        }

        private bool CanCreateTransaction(ValidationTransaction transaction)
        {
            foreach (var networkAdapter in transaction.AdaptersSettings)
            {
                if (AdapterIsInActiveTransaction(networkAdapter))
                {
                    return false;
                }
            }

            return true;
        }

        private bool AdapterIsInActiveTransaction(DtoNetworkAdapter adapter)
        {
            foreach (var activeTransaction in _activeTransactions)
            {
                // Overlap is decided by adapter Id only. For example, a second transaction listing
                // one adapter id that is already held is refused, even if its other adapters are
                // free.
                if (activeTransaction.AdaptersSettings.Any(p => p.Id == adapter.Id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Create asynchronous task that checks transaction activity at certain period. 
        /// </summary>
        private void StartAutoRemoveTransactionWithoutActivityScheduler(ValidationTransaction transaction)
        {
            // ContinueWith without options runs whether the delay completes or is cancelled. The
            // lifetime is counted from creation and is not extended by later GetTransaction calls.
            Task.Delay(_transactionLifetimeMs, transaction.CancellationTokenSource.Token).ContinueWith(
                task => EndTransaction(transaction.Id)
            );
        }
    }
}
