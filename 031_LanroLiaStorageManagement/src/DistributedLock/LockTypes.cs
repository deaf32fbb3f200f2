namespace LanroLia.Storage.Management.DistributedLock
{
    public class LockDescriptor
    {
    }

    public class LockIdentity
    {
    }

    public class DistributedLockIdentity
    {
    }
}
