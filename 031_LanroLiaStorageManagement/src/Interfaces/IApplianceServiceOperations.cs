/*
 * Acquires and releases appliance locks asynchronously. Release takes the lock id as a string, and
 * both calls accept an optional command context that defaults to null.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.DistributedLock;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.Interfaces;

public interface IApplianceServiceOperations
{
    Task<LockIdentity> AcquireLockAsync(LockDescriptor lockDescriptor, ICommandContext context = null);

    Task ReleaseLockAsync(string lockId, ICommandContext context = null);
}
