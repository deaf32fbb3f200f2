/*
 * Keeps an in-memory, StartTime-ordered set of the newest tasks across all storage nodes, capped
 * at MaxActiveTasks, plus a map holding each node's latest task. Unfiltered, newest-first page
 * requests are answered from that set, and every other call goes to the wrapped ITaskController.
 * Task added and changed events update the set in place only when their LastTaskUid matches the
 * node's last cached task; otherwise InitializeTasksAsync reloads both collections from the
 * controller and swaps them in. A job running every minute compares each node's newest task with
 * the map and reloads on a mismatch. Appliance-added events also trigger a reload, and
 * appliance-removed events drop that node's entries.
 */
namespace LanroLia.Platform.Plugin.VSAManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using JobScheduler;
    using JobScheduler.Interfaces;
    using NLog;
    using LanroLia.Common.Command;
    using LanroLia.Common.DTO;
    using LanroLia.Common.Log;
    using LanroLia.DTO;
    using LanroLia.Library.Utils;
    using LanroLia.Platform.Plugin.VSAManagement.DTO;
    using LanroLia.Storage.Management.Alerts;
    using LanroLia.Storage.Management.EventsBus;
    using LanroLia.Storage.Management.EventsBus.EventAdapters;
    using LanroLia.Storage.Management.Interfaces;
    using LanroLia.Storage.Management.Storage.Services.Interfaces;
    using LanroLia.Utils.Serialization;

    internal class CommonTasksCache : ITaskController
    {
        /// <summary>
        /// Upper bound on cached tasks, and also the largest PageNumber*PageSize that GetTasksAsync
        /// answers from the cache.
        /// </summary>
        public const int MaxActiveTasks = 1000;
        /// <summary>
        /// Tolerance, in seconds, for how far a cached in-progress task's end time may run ahead of
        /// the node's reported end time before the cache counts as stale.
        /// </summary>
        public const int AllowedUnknownTaskTimeSec = 60;

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private readonly SemaphoreSlim _taskHandlingSyncObj = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _initTasksSyncObj = new SemaphoreSlim(1, 1);
        private readonly TaskComparer _comparer;
        private readonly JobsSchedulerService _actualizeDataScheduler;
        private readonly IShedulerInfo<IJobInfo> _actualizeDataSchedulerIdentity;
        private readonly ITaskController _taskController;
        private readonly IApplianceChangedNotifier _applianceChangedNotifier;
        private readonly IPartnerServiceContextProvider _partnerServiceContextProvider;
        private readonly IApplianceProvider _applianceProvider;

        /// <summary>
        /// Ordered by TaskComparer, so Min is the earliest-started cached task;
        /// InitializeTasksAsync replaces the whole set.
        /// </summary>
        private SortedSet<VsaTask> _tasksSet;
        /// <summary>
        /// Maps a node id to that node's most recent task; an event's LastTaskUid must equal the
        /// stored task's Uid for the event to be applied in place.
        /// </summary>
        private Dictionary<string, VsaTask> _partnerLastTaskUid = new();
                
        public CommonTasksCache(
            ITaskChangedNotifier taskChangedNotifier,
            IPartnerServiceContextProvider partnerServiceContextProvider,
            ITaskController taskController,
            IApplianceChangedNotifier applianceChangedNotifier,
            IApplianceProvider applianceProvider)
        {
            _partnerServiceContextProvider = partnerServiceContextProvider;
            _taskController = taskController;
            _applianceChangedNotifier = applianceChangedNotifier;
            _applianceProvider = applianceProvider;
            _comparer = new TaskComparer();
            _tasksSet = new SortedSet<VsaTask>(_comparer);
            // Loads the cache synchronously before the event subscriptions below, so the handlers
            // start against a loaded set.
            InitializeTasksAsync().GetAwaiter().GetResult();
            _applianceChangedNotifier.OnApplianceAdded.OnEventReceivedAsync += OnPartnerAdded;
            _applianceChangedNotifier.OnApplianceRemoved.OnEventReceived += OnPartnerNodeRemoved;
            taskChangedNotifier.OnTaskAdded.OnEventReceivedAsync += OnTaskAdded;
            taskChangedNotifier.OnTaskChanged.OnEventReceivedAsync += OnTaskChanged;
            _actualizeDataScheduler = new JobsSchedulerService();
            // Runs ActualizeData once a minute, blocking the scheduler's job callback until the
            // check and any reload finish.
            _actualizeDataSchedulerIdentity = _actualizeDataScheduler.CreateJobScheduler(
                new ExecutionConfig(JobScheduler.Enums.ExecutionType.Periodic, TimeSpan.FromMinutes(1)),
                _ => ActualizeData(_).GetAwaiter().GetResult());
            _actualizeDataScheduler.StartJobScheduler(_actualizeDataSchedulerIdentity, TimeSpan.FromMinutes(1));
        }

        public async Task<IEnumerable<VsaTask>> GetTasksAsync(
            DtoPaginationParams pagination,
            string nodeId,
            ICommandContext context)
        {
            // The cache serves only all-node, newest-first requests that stay inside the cached
            // window. For example, page 3 of 300 (900) qualifies, while page 4 of 300 (1200) goes
            // to the controller. A null PageNumber or PageSize makes the product null, which
            // counts as 0.
            if (string.IsNullOrEmpty(nodeId) 
                && pagination.Order == DtoOrderType.Descending 
                && (pagination.PageNumber * pagination.PageSize ?? 0) <= MaxActiveTasks)
            {
                // Copies the set under the lock, so paging runs on a snapshot that later events
                // cannot change.
                var activeTasks = _taskHandlingSyncObj.Execute(() => _tasksSet.ToList());
                return PaginateTasks(activeTasks, pagination);
            }

            return await _taskController.GetTasksAsync(pagination, nodeId, context);
        }
        public DtoTask GetTask(
            string taskId)
        {
            return _taskController.GetTask(taskId);
        }

        public bool CancelTask(
            string taskId)
        {
            return _taskController.CancelTask(taskId);
        }

        private async Task OnTaskAdded(EventMessage eventMessage)
        {
            var taskArgs = eventMessage.MapPayload<TaskAddedEventArgs>();

            // Payloads that don't map to TaskAddedEventArgs are logged and dropped without
            // touching the cache.
            if (taskArgs is null)
            {
                _logger.Error(
                    $"Unsupported event data type. " +
                    $"[EventKey: {eventMessage.EventKey}, " +
                    $"SourceId: {eventMessage.SourceId}, " +
                    $"PayloadType: {eventMessage.Payload?.GetType().FullName}]");
                return;
            }

            _logger.Debug(
                $"Handling task added event. " +
                $"[EventId: {taskArgs.Uid}, " +
                $"LastEventId: {taskArgs.LastTaskUid}, " +
                $"SourceId: {eventMessage.SourceId}]");

            _logger.Trace($"Task object: {taskArgs.Task.ToJsonNew()}");

            await HandleTaskAdded(taskArgs);
        }

        private async Task OnTaskChanged(EventMessage eventMessage)
        {
            var taskArgs = eventMessage.MapPayload<TaskChangedEventArgs>();

            if (taskArgs is null)
            {
                _logger.Error(
                    $"Unsupported event data type. " +
                    $"[EventKey: {eventMessage.EventKey}, " +
                    $"SourceId: {eventMessage.SourceId}, " +
                    $"PayloadType: {eventMessage.Payload?.GetType().FullName}]");
                return;
            }

            _logger.Debug(
                $"Handling task changed event. " +
                $"[EventId: {taskArgs.Uid}, " +
                $"LastEventId: {taskArgs.LastTaskUid}, " +
                $"SourceId: {eventMessage.SourceId}]");

            _logger.Trace($"Task object: {taskArgs.Task.ToJsonNew()}");

            await HandleTaskChanged(taskArgs);
        }

        private async Task HandleTaskAdded(TaskAddedEventArgs taskArgs)
        {
            // Falls back to a full reload whenever the event can't be applied in place, for
            // example after a missed event breaks the chain of LastTaskUid values.
            if (TryHandleTaskAdding(taskArgs.Task, taskArgs.LastTaskUid)) return;

            await InitializeTasksAsync();
        }

        private bool TryHandleTaskAdding(
            VsaTask task,
            string lastTaskUid)
        {
            var partnerNodeId = task.NodeId;

            return _taskHandlingSyncObj.Execute(
                () =>
                {
                    // Applies the event only when it directly follows the node's last known task.
                    // A node with no map entry, such as one whose tasks all fell outside the
                    // newest MaxActiveTasks at the last load, falls through to a reload.
                    if (_partnerLastTaskUid.TryGetValue(partnerNodeId, out var lastKnownTaskInfo) &&
                        lastKnownTaskInfo.Uid == lastTaskUid)
                    {
                        lastKnownTaskInfo = task;
                        _partnerLastTaskUid[partnerNodeId] = lastKnownTaskInfo;

                        var taskX = task;
                        var taskY = _tasksSet.Min;

                        // Compare(Min, task) < 1 means the new task starts no earlier than the
                        // oldest cached one. With an empty set, Min is null, which the comparer
                        // orders first, so the task is added. An older task only updates the map.
                        if (_comparer.Compare(taskY, taskX) < 1)
                        {
                            _tasksSet.Add(taskX);
                            // Keeps the cap: with 1000 tasks whose oldest started at 10:00, adding
                            // one at 10:05 reaches 1001 and evicts the 10:00 task.
                            if (_tasksSet.Count > MaxActiveTasks)
                            {
                                _tasksSet.Remove(taskY);
                            }
                        }

                        _logger.Debug(
                            $"Task adding has been handled. " +
                            $"[TaskId: {task.Uid}, " +
                            $"LastTaskId: {lastTaskUid}, " +
                            $"LastKnownTaskId: {lastKnownTaskInfo.Uid}, " +
                            $"SourceId: {task.NodeId}]");

                        return true;
                    }

                    _logger.Debug(
                        $"Task adding has not been handled. " +
                        $"[TaskId: {task.Uid}, " +
                        $"LastTaskId: {lastTaskUid}, " +
                        $"LastKnownTaskId: {lastKnownTaskInfo?.Uid}, " +
                        $"SourceId: {task.NodeId}]");

                    return false;
                });
        }

        private async Task HandleTaskChanged(TaskChangedEventArgs taskArgs)
        {
            if (TryHandleTaskUpdating(taskArgs.Task, taskArgs.LastTaskUid)) return;

            await InitializeTasksAsync();
        }

        private bool TryHandleTaskUpdating(
            VsaTask task,
            string lastTaskUid)
        {
            return _taskHandlingSyncObj.Execute(() =>
            {
                var partnerNodeId = task.NodeId;

                // Same chain check as for added tasks: the event's LastTaskUid must match the Uid
                // of the node's last cached task.
                if (_partnerLastTaskUid.TryGetValue(partnerNodeId, out var lastKnownTaskInfo) &&
                    lastKnownTaskInfo.Uid == lastTaskUid)
                {
                    lastKnownTaskInfo = task;
                    _partnerLastTaskUid[partnerNodeId] = lastKnownTaskInfo;

                    var x = task;
                    // Remove finds the cached copy through TaskComparer, and the re-add stores the
                    // new instance so its changed fields replace the old ones. If the task isn't
                    // cached, for example because it was evicted, this returns false with the map
                    // already updated, and the caller reloads.
                    if (_tasksSet.Remove(x))
                    {
                        _tasksSet.Add(x);

                        _logger.Debug(
                            $"Task updating has been handled. " +
                            $"[TaskId: {task.Uid}, " +
                            $"LastTaskId: {lastTaskUid}, " +
                            $"LastKnownTaskId: {lastKnownTaskInfo.Uid}, " +
                            $"SourceId: {task.NodeId}]");

                        return true;
                    }
                }

                _logger.Debug(
                    $"Task updating has not been handled. " +
                    $"[TaskId: {task.Uid}, " +
                    $"LastTaskId: {lastTaskUid}, " +
                    $"LastKnownTaskId: {lastKnownTaskInfo?.Uid}, " +
                    $"SourceId: {task.NodeId}]");

                return false;
            });
        }

        /// <summary>
        /// Reloads only when CheckDataActuality finds the cached state out of line with what the
        /// nodes report.
        /// </summary>
        private async Task ActualizeData(CancellationToken cancellationToken)
        {
            if (await CheckDataActuality())
                return;
            await InitializeTasksAsync();
        }

        /// <summary>
        /// Returns true only when every node that reported a task matches the map: same Uid and
        /// Status, and a Duration within 10 ms. Nodes that return no task are absent from the
        /// grouping and are not checked. A reporting node that is missing from the map means the
        /// cache is stale.
        /// </summary>
        private async Task<bool> CheckDataActuality()
        {
            var tasksData = await GetLastTasksFromNodes();
            var groupedTasksByNodeId = tasksData.GroupBy(p => p.NodeId);
            foreach (var tasks in groupedTasksByNodeId)
            {
                var lastTask = tasks.FirstOrDefault();
                if (lastTask is null) return false;

                if (_partnerLastTaskUid.TryGetValue(lastTask.NodeId, out var taskInfoFromCache))
                {
                    var isDurationEquals = Math.Abs(
                        (taskInfoFromCache.Duration - lastTask.Duration).TotalMilliseconds) < 10;
                    var isAllLastTasksCorrect = taskInfoFromCache.Uid == lastTask.Uid &&
                                taskInfoFromCache.Status == lastTask.Status &&
                                isDurationEquals;

                    if (isAllLastTasksCorrect) continue;

                    // The newest task differs: a completed one means the cache missed it. For a
                    // task still running, end times are compared. For example, cached 10:00 + 5
                    // min (10:05) against reported 10:00 + 5.5 min (10:05:30) gives −30 s, which
                    // is under 60 s, so the node passes.
                    if (lastTask.IsCompleted()) return false;
                    var taskEndTimeInfoAlreadyCompleted = taskInfoFromCache.StartTime + taskInfoFromCache.Duration;
                    var taskEndTimeInfoInProgress = lastTask.StartTime + lastTask.Duration;
                    var allowedUnknownTaskTime = TimeSpan.FromSeconds(AllowedUnknownTaskTimeSec);
                    if (taskEndTimeInfoAlreadyCompleted - taskEndTimeInfoInProgress < allowedUnknownTaskTime) continue;
                    return false;
                }

                return false;
            }

            return true;
        }

        private async Task<IEnumerable<VsaTask>> GetLastTasksFromNodes()
        {
            // Page size 1 in descending order yields each node's single latest task.
            var pagination = new DtoPaginationParams
            {
                Order = DtoOrderType.Descending,
                PageNumber = 1,
                PageSize = 1
            };

            var nodesList = _applianceProvider.StorageAppliances.Values.ToList();
            // Queries all storage appliances concurrently; if any query fails, the awaited WhenAll
            // rethrows and the exception propagates out of ActualizeData.
            var getDataTasks = nodesList.Select(
                partnerNode =>
                    GetActiveTasksAsync(pagination, partnerNode.Id)).ToList();
            await Task.WhenAll(getDataTasks);
            // Result is read only after WhenAll has completed, so it doesn't block.
            var taskActualData = getDataTasks.SelectMany(p => p.Result).ToList();
            return taskActualData;
        }

        private async Task InitializeTasksAsync()
        {
            // Reloads are gated by the single-permit _initTasksSyncObj; the returned flag, logged
            // below, reports whether this call ran the reload body.
            var methodInvoced = await _initTasksSyncObj.ExecuteIfNotLockedAsync(async () =>
            {
                var pagination = new DtoPaginationParams
                {
                    PageNumber = 1,
                    PageSize = MaxActiveTasks,
                    Order = DtoOrderType.Descending
                };

                // An empty node id requests the newest MaxActiveTasks tasks across all nodes,
                // which is the same query GetTasksAsync answers from the cache.
                var tasks = await GetActiveTasksAsync(pagination, string.Empty);
                var tasksSet = new SortedSet<VsaTask>(tasks, _comparer);

                // Rebuilds the per-node map from the loaded tasks, keeping each node's latest
                // StartTime; nodes with no task in this window get no entry.
                var partnerLastTaskUid = tasksSet
                    .GroupBy(p => p.NodeId)
                    .Select(p => p.MaxBy(taskInfo => taskInfo.StartTime))
                    .Where(p => p is not null)
                    .ToDictionary(p => p.NodeId, p => p);

                // Both collections are built outside the lock and swapped together under it, so
                // locked readers and event handlers see the set and the map change as one pair.
                await _taskHandlingSyncObj.ExecuteAsync(() =>
                {
                    Interlocked.Exchange(ref _tasksSet, tasksSet);
                    Interlocked.Exchange(ref _partnerLastTaskUid, partnerLastTaskUid);
                });
            });
            _logger.Debug($"Tasks have been initialized: {methodInvoced}]");
        }

        private async Task<IEnumerable<VsaTask>> GetActiveTasksAsync(
            DtoPaginationParams pagination,
            string nodeId)
        {
            // Fetches a fresh command context for each controller call.
            var context = await _partnerServiceContextProvider.GetCommandContextAsync();
            var tasksInfo = await _taskController.GetTasksAsync(pagination, nodeId, context);
            return tasksInfo;
        }
        
        private async Task OnPartnerAdded(EventMessage eventMessage)
        {
            // Only appliance events whose source is the local appliance are handled; all others
            // return here.
            if (eventMessage.SourceId != _applianceProvider.LocalStorageAppliance.Id)
                return;
            var @event = eventMessage.MapPayload<ApplianceAddedEventArgs>();

            if (@event is null)
            {
                _logger.Error(
                    $"Unsupported event data type. " +
                    $"[EventKey: {eventMessage.EventKey}, " +
                    $"SourceId: {eventMessage.SourceId}, " +
                    $"PayloadType: {eventMessage.Payload?.GetType().FullName}]");
                return;
            }

            _logger.Debug(
                $"Handling partner added event. " +
                $"[NodeId: {@event.Appliance.Id}, " +
                $"NodeName: {@event.Appliance.HostName}]");

            await HandlePartnerNodeAdded(@event.Appliance);
        }

        private void OnPartnerNodeRemoved(EventMessage eventMessage)
        {
            // Same local-source filter as for added appliances.
            if (eventMessage.SourceId != _applianceProvider.LocalStorageAppliance.Id)
                return;
            var @event = eventMessage.MapPayload<ApplianceRemovedEventArgs>();

            if (@event is null)
            {
                _logger.Error(
                    $"Unsupported event data type. " +
                    $"[EventKey: {eventMessage.EventKey}, " +
                    $"SourceId: {eventMessage.SourceId}, " +
                    $"PayloadType: {eventMessage.Payload?.GetType().FullName}]");
                return;
            }

            _logger.Debug(
                $"Handling partner removed event. " +
                $"[NodeId: {@event.Appliance.Id}, " +
                $"NodeName: {@event.Appliance.HostName}]");

            HandlePartnerNodeRemoved(@event.Appliance);
        }
        /// <summary>
        /// A new node's tasks are picked up through a full reload rather than merged in.
        /// </summary>
        private Task HandlePartnerNodeAdded(IStorageApplianceIdentity partnerNode)
        {
            return InitializeTasksAsync();
        }

        /// <summary>
        /// Drops the node's map entry and its cached tasks without reloading from the controller.
        /// </summary>
        private void HandlePartnerNodeRemoved(IStorageApplianceIdentity partnerNode)
        {
            // Modifies the map and set under _taskHandlingSyncObj, like the event handlers.
            var (isRemoved, count) = _taskHandlingSyncObj.Execute(() =>
                (_partnerLastTaskUid.Remove(partnerNode.Id),
                 _tasksSet.RemoveWhere(p => p.NodeId == partnerNode.Id)));

            _logger.Info($"Partner events have been removed. [Successfully: {isRemoved}, Count: {count}]");
        }

        /// <summary>
        /// Sorts by StartTime according to pagination.Order, then skips and takes one page. A null
        /// PageSize means MaxActiveTasks, and a null PageNumber gives offset 0. Example: page 2 of
        /// 50 skips 50 and takes 50.
        /// </summary>
        private IEnumerable<VsaTask> PaginateTasks(
            IEnumerable<VsaTask> tasks,
            DtoPaginationParams pagination)
        {
            var pageSize = pagination.PageSize ?? MaxActiveTasks;

            var query = tasks;

            if (pagination.Order == DtoOrderType.Ascending)
            {
                query = query.OrderBy(p => p.StartTime);
            }
            else if (pagination.Order == DtoOrderType.Descending)
            {
                query = query.OrderByDescending(p => p.StartTime);
            }

            var offset = ((pagination.PageNumber - 1) ?? 0) * pageSize;

            if (offset > 0)
            {
                query = query.Skip(offset);
            }

            // A zero or negative page size returns everything after the offset.
            if (pageSize > 0)
            {
                query = query.Take(pageSize);
            }

            return query;
        }

        /// <summary>
        /// Orders tasks by StartTime ascending, with nulls first, and treats tasks with the same
        /// Uid and StartTime as equal.
        /// </summary>
        private class TaskComparer : IComparer<DtoTask>
        {
            public int Compare(DtoTask x, DtoTask y)
            {
                if (x is null && y is null) return default;
                if (x is null) return -1;
                if (y is null) return 1;

                if (IsEqual(x, y)) return default;

                return x.StartTime.CompareTo(y.StartTime);
            }

            private bool IsEqual(DtoTask x, DtoTask y)
            {
                return x.Uid == y.Uid &&
                       x.StartTime == y.StartTime;
            }
        }
    }
}
