using System.Collections.Concurrent;

namespace LanroLia.Storage.Management.SPDK
{
    /// <summary>
    /// Disks taken by a pool creation that has not finished yet; they are listed as Reserved.
    /// </summary>
    internal class UsedDiskListCache
    {
        private readonly ConcurrentDictionary<string, byte> _queue = new ConcurrentDictionary<string, byte>();

        public void AddToQueue(IEnumerable<string> diskIds)
        {
            foreach (string id in diskIds)
                _queue.TryAdd(id, 0);
        }

        public void RemoveFromQueue(IEnumerable<string> diskIds)
        {
            foreach (string id in diskIds)
                _queue.TryRemove(id, out _);
        }

        public bool IsQueueContain(string diskId) => _queue.ContainsKey(diskId);
    }
}
