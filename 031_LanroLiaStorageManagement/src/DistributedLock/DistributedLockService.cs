/*
 * Grants in-memory locks on this node and combines the locks of all other appliances into one
 * distributed lock. A local lock is found by its uid, only one live lock is allowed per source key
 * whichever node holds it, and a lock with a lifetime is dropped at the next acquire after it
 * lapses. The distributed lock asks each non-local appliance for its lock in turn and releases the
 * ones it already got if any request fails.
 */
using System.Collections.Concurrent;
using LanroLia.Storage.Management.Storage.Services.Interfaces;

namespace LanroLia.Storage.Management.DistributedLock
{
    /// <summary>
    /// Locks of this node kept in memory (one holder per source key until released or its lifetime ends); the
    /// distributed lock takes the lock of each other appliance through that appliance.
    /// </summary>
    internal class DistributedLockService : IDistributedLockService
    {
        private readonly string _nodeId;
        private readonly IApplianceProvider _applianceProvider;
        /// <summary>
        /// Keyed by lock uid; Expires is null for a lock without a lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<string, (LockIdentity Identity, DateTime? Expires)> _locks = new();

        public DistributedLockService(string nodeId, IApplianceProvider applianceProvider)
        {
            _nodeId = nodeId;
            _applianceProvider = applianceProvider;
        }

        public async Task<DistributedLockIdentity> AcquireDistributedLockAsync(LockDescriptor lockDescriptor)
        {
            var identity = new DistributedLockIdentity { Uid = Guid.NewGuid().ToString() };
            try
            {
                // The local appliance is skipped, so the result holds one lock for each other
                // appliance and none for this node.
                foreach (var appliance in _applianceProvider.StorageAppliances.Values.Where(a => !a.IsLocal))
                    identity.Locks.Add(await appliance.AcquireLockAsync(lockDescriptor));
            }
            catch
            {
                // Releases the locks already taken, in the order they were taken, then rethrows
                // the failure.
                foreach (var taken in identity.Locks)
                    await ReleaseDistributedLockAsync(taken);
                throw;
            }
            return identity;
        }

        /// <summary>
        /// The lock's NodeId picks the appliance, which must still be in StorageAppliances or the
        /// indexer throws.
        /// </summary>
        public Task ReleaseDistributedLockAsync(LockIdentity lockIdentity) =>
            _applianceProvider.StorageAppliances[lockIdentity.NodeId].ReleaseLockAsync(lockIdentity.Uid);

        public LockIdentity AcquireLock(LockDescriptor lockDescriptor)
        {
            // The lock makes the purge, the key check and the insert one step, so two callers
            // can't both take the same key.
            lock (_locks)
            {
                // A null Expires compares as false, so locks without a lifetime are never purged
                // here. Example: a 30-second lock taken at time T is dropped by the first acquire
                // at T+30 s or later.
                foreach (var expired in _locks.Where(l => l.Value.Expires <= DateTime.UtcNow).ToList())
                    _locks.TryRemove(expired.Key, out _);
                // When nothing matches, FirstOrDefault returns the default tuple, whose Identity
                // is null.
                var held = _locks.Values.FirstOrDefault(l => l.Identity.Descriptor.SourceKey == lockDescriptor.SourceKey).Identity;
                if (held != null)
                    throw new InvalidOperationException($"'{lockDescriptor.SourceKey}' is locked by node '{held.Descriptor.LockHolderNodeId}'.");
                var identity = new LockIdentity { Uid = Guid.NewGuid().ToString(), NodeId = _nodeId, Descriptor = lockDescriptor };
                _locks[identity.Uid] = (identity, lockDescriptor.LockLifeTimeSec.HasValue ? DateTime.UtcNow.AddSeconds(lockDescriptor.LockLifeTimeSec.Value) : null);
                return identity;
            }
        }

        /// <summary>
        /// An unknown uid is ignored.
        /// </summary>
        public void ReleaseLock(string lockUid) => _locks.TryRemove(lockUid, out _);

        public void ReleaseLocalLockByHolderId(string lockHolderNodeId)
        {
            // Drops every lock whose descriptor names that holder, whatever its key.
            foreach (var held in _locks.Where(l => l.Value.Identity.Descriptor.LockHolderNodeId == lockHolderNodeId).ToList())
                _locks.TryRemove(held.Key, out _);
        }
    }
}
