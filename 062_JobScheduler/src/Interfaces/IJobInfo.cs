/*
 * A job is its config plus a delegate taking a cancellation token, and a scheduler handle pairs
 * one job with an Id.
 */
using System;
using System.Threading;

namespace JobScheduler.Interfaces
{
    public interface IJobInfo
    {
        ExecutionConfig Config { get; }
        Action<CancellationToken> Job { get; }
    }

    public interface IShedulerInfo<out TJob> where TJob : IJobInfo
    {
        Guid Id { get; }
        TJob JobInfo { get; }
    }
}
