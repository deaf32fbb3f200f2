/*
 * Runs jobs on background tasks until they are cancelled. CreateJobScheduler wraps a config and a
 * delegate in a handle with a new Guid. StartJobScheduler stores a cancellation source under that
 * Guid and starts the loop, and StopJobScheduler or Dispose removes and cancels it. The dictionary
 * of running Guids is the only shared state, so a running handle is not started twice and a
 * stopped one can be started again. The loop waits the start delay once, then alternates a run of
 * the job with a wait set by the execution type.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using JobScheduler.Enums;
using JobScheduler.Interfaces;

namespace JobScheduler
{
    /// <summary>
    /// Runs jobs in the background on the schedule of their <see cref="ExecutionConfig"/>.
    /// </summary>
    public class JobsSchedulerService : IDisposable
    {
        private class JobInfo : IJobInfo
        {
            public ExecutionConfig Config { get; init; }
            public Action<CancellationToken> Job { get; init; }
        }

        private class SchedulerInfo : IShedulerInfo<IJobInfo>
        {
            public Guid Id { get; } = Guid.NewGuid();
            public IJobInfo JobInfo { get; init; }
        }

        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> _running = new();

        public IShedulerInfo<IJobInfo> CreateJobScheduler(ExecutionConfig config, Action<CancellationToken> job)
        {
            return new SchedulerInfo { JobInfo = new JobInfo { Config = config, Job = job } };
        }

        public void StartJobScheduler(IShedulerInfo<IJobInfo> scheduler, TimeSpan startDelay)
        {
            var cts = new CancellationTokenSource();
            // A handle whose Id is already running returns here without starting a second loop.
            if (!_running.TryAdd(scheduler.Id, cts))
                return;
            _ = Task.Run(() => RunAsync(scheduler.JobInfo, startDelay, cts.Token));
        }

        public void StopJobScheduler(IShedulerInfo<IJobInfo> scheduler)
        {
            if (_running.TryRemove(scheduler.Id, out var cts))
                cts.Cancel();
        }

        private static async Task RunAsync(IJobInfo job, TimeSpan startDelay, CancellationToken token)
        {
            try
            {
                await Task.Delay(startDelay, token);
                while (!token.IsCancellationRequested)
                {
                    var started = DateTime.UtcNow;
                    try
                    {
                        // The job runs on the loop's own task, so the next wait starts only after
                        // it returns; once cancellation is requested, an exception from the job
                        // ends the loop.
                        job.Job(token);
                    }
                    catch (Exception) when (!token.IsCancellationRequested)
                    {
                        // A failed run does not stop the schedule; the next run tries again.
                    }
                    // NextTick waits the full period after each run, however long the run took.
                    var wait = job.Config.Period;
                    if (job.Config.ExecutionType == ExecutionType.Periodic)
                    {
                        // Periodic subtracts the run's duration: with a 10 s period a 3 s run
                        // waits 7 s, and a 12 s run waits 0, so runs start back to back rather
                        // than overlap.
                        wait -= DateTime.UtcNow - started;
                        if (wait < TimeSpan.Zero)
                            wait = TimeSpan.Zero;
                    }
                    await Task.Delay(wait, token);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void Dispose()
        {
            foreach (var id in _running.Keys)
                if (_running.TryRemove(id, out var cts))
                    cts.Cancel();
        }
    }
}
