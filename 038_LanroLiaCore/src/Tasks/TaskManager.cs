/*
 * Runs command functions in the background on the thread pool and keeps a record of each run, with
 * status, times, result and exception, for lookup, listing and cancellation by id. CreateTask
 * wraps the function in a private AsyncTask, registers it under a new GUID id and starts it. The
 * worker writes its progress into the shared TaskInfo, which the manager's lookups read.
 * Cancellation only signals the token handed to the function, so a function that never checks the
 * token runs to its end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanroLia.Common.Command;
using LanroLia.Common.Storage;
using LanroLia.Common.Task;
using LanroLia.Core.Commands;
using TaskStatus = LanroLia.Common.Task.TaskStatus;

namespace LanroLia.Core.Tasks
{
    /// <summary>
    /// Identifier of a task.
    /// </summary>
    public sealed class TaskID
    {
        public TaskID(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public static TaskID NewId() => new TaskID(Guid.NewGuid().ToString());

        public override string ToString() => Id;

        /// <summary>
        /// Ids compare by their string value, so two instances made from the same string are equal.
        /// </summary>
        public override bool Equals(object obj) => obj is TaskID other && other.Id == Id;

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }

    /// <summary>
    /// What a new task is created with.
    /// </summary>
    public class TaskCreationParams
    {
        public string TaskName { get; set; }
        public string TaskDescription { get; set; }
        public object UserData { get; set; }
        public ICommandMetadata Metadata { get; set; }
        public TaskType TaskType { get; set; }
    }

    /// <summary>
    /// Runs commands as background tasks and keeps their records (<see cref="TaskInfo"/>) for lookup by id.
    /// </summary>
    public class TaskManager : ITaskManager
    {
        /// <summary>
        /// Nothing in this class removes an entry, so every created task stays listed for the
        /// manager's lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncTask> _tasks = new ConcurrentDictionary<string, AsyncTask>();

        /// <summary>
        /// The platform's persist storage; null when there is none.
        /// </summary>
        public IPersistStorage Storage { get; private set; }

        public void Initialize(IPersistStorage storage)
        {
            Storage = storage;
        }

        /// <summary>
        /// Creates the task and starts it; the function's response becomes the task's result, an exception a
        /// failed response.
        /// </summary>
        public IAsyncTask<object> CreateTask(TaskCreationParams creationParams, Func<ICommandExecutionContext, CommandResponse> func)
        {
            var task = new AsyncTask(new TaskInfo(TaskID.NewId()).Fill(creationParams), func);
            // The task is registered before it starts, so GetTask finds it even if it finishes at
            // once.
            _tasks[task.Id] = task;
            task.Start();
            return task;
        }

        public IAsyncTask<object> GetTask(string taskId)
        {
            // A null id gives null instead of reaching the dictionary, which does not accept null
            // keys.
            return taskId != null && _tasks.TryGetValue(taskId, out var task) ? task : null;
        }

        public IEnumerable<IAsyncTask<object>> GetTasks()
        {
            // Returns a snapshot list ordered by start time, so later changes to the dictionary do
            // not affect it.
            return _tasks.Values.OrderBy(t => t.Info.StartTime).ToList();
        }

        public bool CancelTask(string taskId)
        {
            // False for an unknown id, for a task that was never started or for one that has
            // finished. True only means the token was signalled.
            return taskId != null && _tasks.TryGetValue(taskId, out var task) && task.Cancel();
        }

        private sealed class AsyncTask : IAsyncTask<object>
        {
            private readonly Func<ICommandExecutionContext, CommandResponse> _func;
            private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
            private System.Threading.Tasks.Task _task;

            public AsyncTask(TaskInfo info, Func<ICommandExecutionContext, CommandResponse> func)
            {
                Info = info;
                _func = func;
            }

            public TaskInfo Info { get; }

            public string Id => Info.Id.Id;

            public string Name => Info.Name;

            public DateTime StartTime => Info.StartTime;

            public DateTime FinishTime => Info.FinishTime;

            public ICommandMetadata Metadata => Info.CommandMetadata;

            /// <summary>
            /// Converts by numeric value, so each status of the platform's TaskStatus must carry
            /// the same number as its System.Threading.Tasks.TaskStatus counterpart.
            /// </summary>
            public System.Threading.Tasks.TaskStatus Status => (System.Threading.Tasks.TaskStatus)(int)Info.Status;

            public CommandResponse Result => Info.Result;

            CommandResponse<object> IAsyncTask<object>.Result => Info.Result;

            public void Start()
            {
                // The start time is set before the worker runs, so GetTasks can already order the
                // task.
                Info.StartTime = DateTime.Now;
                Info.Status = TaskStatus.WaitingToRun;
                _task = System.Threading.Tasks.Task.Run(Execute);
            }

            public bool Cancel()
            {
                if (_task == null || _task.IsCompleted)
                    return false;
                _cancellation.Cancel();
                return true;
            }

            public bool WaitForComplete()
            {
                _task.Wait();
                // Execute catches every exception, so Wait does not throw for a failing function.
                // A failed response also gives false here.
                return Info.Status == TaskStatus.RanToCompletion;
            }

            private void Execute()
            {
                Info.Status = TaskStatus.Running;
                try
                {
                    Info.Result = _func(new CommandExecutorContext(Info.CommandMetadata, _cancellation.Token, null));
                    // A null result counts as completed; only a response reporting failure marks
                    // the task Faulted.
                    Info.Status = Info.Result?.IsFailed() == true ? TaskStatus.Faulted : TaskStatus.RanToCompletion;
                }
                catch (Exception ex)
                {
                    Info.Exception = ex;
                    // The exception is also turned into a failed response, so callers reading only
                    // Result still see the failure.
                    Info.Result = CommandResponse.CreateFailResponseWithOperationResult(ex);
                    Info.Status = TaskStatus.Faulted;
                }
                // Set on both the success and the failure path.
                Info.FinishTime = DateTime.Now;
            }
        }
    }
}
