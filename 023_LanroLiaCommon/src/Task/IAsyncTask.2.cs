using LanroLia.Common.Command;

namespace LanroLia.Common.Task
{
    /// <summary>
    /// A command running in the background.
    /// </summary>
    public interface IAsyncTask
    {
        string Id { get; }

        string Name { get; }

        DateTime StartTime { get; }

        DateTime FinishTime { get; }

        /// <summary>
        /// The metadata of the command the task runs (caller, action, entity).
        /// </summary>
        ICommandMetadata Metadata { get; }

        System.Threading.Tasks.TaskStatus Status { get; }

        /// <summary>
        /// The command's response; null until it has finished.
        /// </summary>
        CommandResponse Result { get; }

        /// <summary>
        /// Blocks until the task has finished; true when it ran to completion.
        /// </summary>
        bool WaitForComplete();
    }

    public interface ITaskManager
    {
        /// <summary>
        /// Null when there is no task with this id.
        /// </summary>
        IAsyncTask<object> GetTask(string taskId);

        IEnumerable<IAsyncTask<object>> GetTasks();

        /// <summary>
        /// Asks a running task to stop (its command sees the cancellation token); false when there is no such
        /// task or it has finished.
        /// </summary>
        bool CancelTask(string taskId);
    }

    public enum TaskType
    {
        Internal,
        External,
        User,
        // Names the VSA REST provider (012) passes: a user-visible task, and the default kind.
        ShowIndicatorAndCreateTask = User,
        Default = Internal,
        VmfsDatastoreCreate = User,
        DatastoreRescan = User
    }

    /// <summary>
    /// The states of a task record, named as those of System.Threading.Tasks.TaskStatus.
    /// </summary>
    public enum TaskStatus
    {
        Created,
        WaitingForActivation,
        WaitingToRun,
        Running,
        WaitingForChildrenToComplete,
        RanToCompletion,
        Canceled,
        Faulted
    }
}
