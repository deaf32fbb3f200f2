using System.Threading.Tasks;

namespace LanroLia.Storage.Management.DistributedLock
{
    /// <summary>
    /// Represents service that can manage distributed locks on different nodes
    /// </summary>
    public interface IDistributedLockService
    {
        /// <summary>
        /// Acquire distributed lock on all nodes in the system except the current one
        /// </summary>
        /// <param name="lockDescriptor">Lock descriptor used to create the lock</param>
        /// <returns>Distributed lock identity that contain list of lock instances and unique id</returns>
        Task<DistributedLockIdentity> AcquireDistributedLockAsync(LockDescriptor lockDescriptor);

        /// <summary>
        /// Release distributed lock on all nodes in the system except the current one
        /// </summary>
        /// <param name="lockIdentity">Identity of the lock that was created on remote nodes by the current node</param>
        Task ReleaseDistributedLockAsync(LockIdentity lockIdentity);

        /// <summary>
        /// Acquire lock on the current node
        /// </summary>
        /// <param name="lockDescriptor">Lock descriptor used to create the lock</param>
        /// <returns>Lock identity that contain id</returns>
        LockIdentity AcquireLock(LockDescriptor lockDescriptor);

        /// <summary>
        /// Release lock on the current node
        /// </summary>
        /// <param name="lockUid">Local lock unique id from th lock identity</param>
        void ReleaseLock(string lockUid);

        /// <summary>
        /// Release all locks that were create by not responsive remote nodes
        /// <param name="lockHolderNodeId">Not responsive node id</param>
        /// </summary>
        void ReleaseLocalLockByHolderId(string lockHolderNodeId);
    }
}
