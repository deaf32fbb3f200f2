/*
 * Serves the local node's task list by turning the platform task manager's tasks into VsaTask
 * objects stamped with this node's id. A request naming any other node gets an empty list.
 * Ordering and paging are applied in memory after the conversion. Looking up a single task and
 * cancelling a task are passed straight through to the task manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Task;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Storage.Management.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// The tasks of this node, as the platform's task manager keeps them (oldest first); the cache of all nodes'
    /// tasks (CommonTasksCache) reads them through here.
    /// </summary>
    internal class NodeTaskController : ITaskController
    {
        private readonly ITaskManager _taskManager;
        private readonly IStorageApplianceIdentity _localNode;

        public NodeTaskController(ITaskManager taskManager, IStorageApplianceIdentity localNode)
        {
            _taskManager = taskManager;
            _localNode = localNode;
        }

        public Task<IEnumerable<VsaTask>> GetTasksAsync(DtoPaginationParams pagination, string nodeId, ICommandContext context)
        {
            // A null or empty nodeId counts as this node; ToList converts the tasks once, so the
            // Reverse, Skip and Take below work on that snapshot.
            IEnumerable<VsaTask> tasks = string.IsNullOrEmpty(nodeId) || nodeId == _localNode.Id
                ? _taskManager.GetTasks().Select(ToVsaTask).ToList()
                : Enumerable.Empty<VsaTask>();
            if (pagination?.Order == DtoOrderType.Descending)
                tasks = tasks.Reverse();
            // Example: PageNumber 3 with PageSize 10 gives skip 20; if either value or pagination
            // itself is null, the product is null and skip falls back to 0, and PageNumber 1 or
            // lower skips nothing.
            var skip = ((pagination?.PageNumber - 1) * pagination?.PageSize) ?? 0;
            if (skip > 0)
                tasks = tasks.Skip(skip);
            // A null or zero PageSize means no page limit, so every remaining task is returned.
            if (pagination?.PageSize > 0)
                tasks = tasks.Take(pagination.PageSize.Value);
            return Task.FromResult(tasks);
        }

        public DtoTask GetTask(string taskId)
        {
            var task = _taskManager.GetTask(taskId);
            // Returns null when the task manager finds no task with this id.
            return task == null ? null : ToVsaTask(task);
        }

        public bool CancelTask(string taskId) => _taskManager.CancelTask(taskId);

        /// <summary>
        /// Status carries the enum's name as text, and NodeId is always the local node's id,
        /// whichever task is converted.
        /// </summary>
        private VsaTask ToVsaTask(IAsyncTask<object> task) => new VsaTask
        {
            Uid = task.Id,
            Name = task.Name,
            StartTime = task.StartTime,
            FinishTime = task.FinishTime,
            Metadata = task.Metadata?.GetDto(),
            Status = task.Status.ToString(),
            Result = task.Result,
            NodeId = _localNode.Id
        };
    }
}
