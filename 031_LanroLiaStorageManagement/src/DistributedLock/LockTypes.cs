namespace LanroLia.Storage.Management.DistributedLock
{
    /// <summary>
    /// Key, lifetime (seconds; null: until released) and holder of a lock.
    /// </summary>
    public class LockDescriptor
    {
        public string SourceKey { get; set; } = string.Empty;
        public long? LockLifeTimeSec { get; set; }
        public string LockHolderNodeId { get; set; } = string.Empty;
    }

    /// <summary>
    /// A lock taken on one node: its unique id, the node and the descriptor.
    /// </summary>
    public class LockIdentity
    {
        public string Uid { get; set; }
        public string NodeId { get; set; }
        public LockDescriptor Descriptor { get; set; }
    }

    /// <summary>
    /// A lock taken on the other nodes: its unique id and the lock of each node.
    /// </summary>
    public class DistributedLockIdentity
    {
        public string Uid { get; set; }
        public List<LockIdentity> Locks { get; set; } = new List<LockIdentity>();
    }
}
