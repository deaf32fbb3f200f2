/*
 * Keeps the newest event-log records from all storage nodes in memory, so that newest-first pages
 * with no node filter can be served without querying storage, and passes every other request to
 * the EventLog singleton. The cache is loaded whole while the constructor runs, and it is reloaded
 * whole whenever its view may be stale: when a node is added, when an incoming event does not
 * follow the cached chain for its node, or when the minute job finds a node ahead by a minute or
 * more. New events from the event bus are added one by one only if they follow that node's last
 * cached event. Removing a node drops its events. The sorted set and the per-node map are changed
 * under _eventsSetLock, and a reload replaces both references with Interlocked.Exchange.
 */
using NLog;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Log;
using LanroLia.Utils;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;
using LanroLia.Storage.Management.Alerts;
using LanroLia.Storage.Management.EventsBus;
using LanroLia.Storage.Management.EventsBus.EventAdapters;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog;

/// <summary>
/// Serves newest-first event pages from an in-memory set and keeps that set in step with the event
/// bus and node membership.
/// </summary>
internal class CommonEventLogCache : ICommonEventLogCache
{
    /// <summary>
    /// Максимальное количество событий, хранимых в кеше.
    /// </summary>
    public const int MaxActiveEventLogs = 1000;
    /// <summary>
    /// Tolerance in seconds used by CheckDataActuality: a node's newest event may be this much
    /// newer than the cached one before the cache counts as stale.
    /// </summary>
    public const int AllowedUnknownEventTimeSec = 60;

    /// <summary>
    /// Orders events only by DateUtc, so _eventsSet.Min is always the oldest cached event.
    /// </summary>
    private EventLogComparer _comparer;
    private SortedSet<VsaEventLog> _eventsSet;
    private readonly object _eventsSetLock = new();
    private JobScheduler.JobsSchedulerService _actualizeDataScheduler;
    private JobScheduler.Interfaces.IShedulerInfo<JobScheduler.Interfaces.IJobInfo> _actualizeDataSchedulerIdentity;
    /// <summary>
    /// Maps NodeId to the newest cached event of that node, and is used to check that each incoming
    /// event follows it directly.
    /// </summary>
    private Dictionary<string, VsaEventLog> _partnerLastEventUid = new();

    private IPartnerServiceContextProvider _partnerServiceContextProvider;
    private IApplianceChangedNotifier _applianceChangedNotifier;
    private IApplianceProvider _applianceProvider;
    private ILogger _logger = PlatformLogManager.GetDefaultLogger();
    private EventLog _eventLog = Singleton<EventLog>.Instance;

    public CommonEventLogCache(IEventLogChangedNotifier eventLogChangedNotifier, IPartnerServiceContextProvider partnerServiceContextProvider,
                        IApplianceChangedNotifier applianceChangedNotifier, IApplianceProvider applianceProvider)
    {
        _partnerServiceContextProvider = partnerServiceContextProvider;
        _applianceChangedNotifier = applianceChangedNotifier;
        _applianceProvider = applianceProvider;

        _comparer = new EventLogComparer();
        _eventsSet = new SortedSet<VsaEventLog>(_comparer);

        // The first load blocks the constructor and finishes before the handlers below are
        // subscribed, so the handlers never run against an empty set.
        InitializeEventsAsync().GetAwaiter().GetResult();

        _applianceChangedNotifier.OnApplianceAdded.OnEventReceivedAsync += OnPartnerNodeAdded;
        _applianceChangedNotifier.OnApplianceRemoved.OnEventReceived += OnPartnerNodeRemoved;
        eventLogChangedNotifier.OnEventLogAdded.OnEventReceivedAsync += OnEventLogAdded;

        _actualizeDataScheduler = new JobScheduler.JobsSchedulerService();
        // Every minute the job blocks on ActualizeData, which reloads the cache only when
        // CheckDataActuality reports it stale.
        _actualizeDataSchedulerIdentity = _actualizeDataScheduler.CreateJobScheduler(
            new JobScheduler.ExecutionConfig(JobScheduler.Enums.ExecutionType.NextTick, TimeSpan.FromMinutes(1)),
            ct => ActualizeData(ct).GetAwaiter().GetResult());
        _actualizeDataScheduler.StartJobScheduler(_actualizeDataSchedulerIdentity, TimeSpan.FromMinutes(1));
    }

    public async Task<DtoCollectionPage<VsaEventLog>> GetEvents(DtoPaginationParams pagination, string nodeId, Common.Command.ICommandContext context)
    {
        // Cache path only when there is no node filter, the order is newest first, and the
        // requested depth fits in the cache: page 5 of size 200 reaches 1000 and is served here,
        // page 6 reaches 1200 and goes to storage. A null page number or size yields 0 and also
        // passes.
        if (string.IsNullOrEmpty(nodeId) && pagination.Order == DtoOrderType.Desc &&
            (pagination.PageNumber * pagination.PageSize ?? 0) <= MaxActiveEventLogs)
        {
            List<VsaEventLog> events;
            // Copies the set under the lock so that handlers can change it while pagination runs
            // on the copy.
            lock (_eventsSetLock)
                events = _eventsSet.ToList();
            var paginatedEvents = PaginateEvents(events, pagination);

            // The items come from the cache, but the total count is asked from storage with the
            // caller's context, so paging controls show the full count.
            var totalRowCount = await GetFreshTotalRowCountAsync(context);
            return CreateCollectionPage(paginatedEvents, pagination, totalRowCount);
        }

        return await _eventLog.GetEvents(pagination, nodeId, context);
    }

    #region Event handlers

    private async Task ActualizeData(CancellationToken cancellationToken)
    {
        if(await CheckDataActuality())
            return;

        await InitializeEventsAsync();
    }

    private async Task<bool> CheckDataActuality()
    {
        // Тут можно поиграть с тем, сколько событий берем. Они же приходят от старых к новым, значит можем проверить
        // не только последнее событие.
        var actualEvent = await GetLastEventsFromNodes();
        // Each group holds at most one event, because GetLastEventsFromNodes asks every node for
        // just its single newest event.
        var partnerEventsLists = actualEvent.GroupBy(p => p.NodeId);
        foreach (var partnerEvents in partnerEventsLists)
        {
            var lastEvent = partnerEvents.FirstOrDefault();
            //Событий нет, на всякий случай нужно обновиться.
            if(lastEvent == null)
                return false;
            // A node with events that the cache has never seen, for example one registered after
            // the last load, forces a reload.
            if (!_partnerLastEventUid.TryGetValue(lastEvent.NodeId, out var lastCachedEvent))
            {
                          // На случай, если мы запустились вообще до регистрации нод, и не подгрузились.
                          return false;
            }
            //Эти два события довольно-таки типичны и значат, что мы актуальны на последнее время
            if (lastCachedEvent.Uid == lastEvent.Uid || lastEvent.DateUtc - lastCachedEvent.DateUtc < TimeSpan.FromSeconds(AllowedUnknownEventTimeSec))
                continue;

            // Если кешированное событие старше полученного на "AllowedUnknownEventTimeSec" - можно сказать, что у нас старые данные,
            // например событие не успели добавить в кеш.
            return false;
        }

        // Also reached when there are no storage appliances, so no reload happens then.
        return true;
    }

    private async Task<IEnumerable<VsaEventLog>> GetLastEventsFromNodes()
    {
        var pagination = new DtoPaginationParams()
        {
            Order = DtoOrderType.Desc,
            PageNumber = 1,
            PageSize = 1
        };
        // Queries every storage appliance in parallel for one newest-first event, using the
        // partner service context rather than a caller's context.
        var getDataTasks = _applianceProvider.StorageAppliances.Values
            .Select(p => GetActiveEvents(pagination, p.Id))
            .ToList();
        await Task.WhenAll(getDataTasks);
        // All tasks have completed after WhenAll, so Result does not block here.
        return getDataTasks.SelectMany(p => p.Result.Items).ToList();
    }

    private async Task<int> GetFreshTotalRowCountAsync(Common.Command.ICommandContext context)
    {
        var pagination = new DtoPaginationParams()
        {
            PageSize = 1,
            PageNumber = 1,
            Order = DtoOrderType.Desc
        };
        var events = await _eventLog.GetEvents(pagination, string.Empty, context);
        return events.TotalRowCount;
    }

    private static DtoCollectionPage<VsaEventLog> CreateCollectionPage(
        IEnumerable<VsaEventLog> paginatedEvents, DtoPaginationParams pagination, int totalRowCount)
    {
        return new DtoCollectionPage<VsaEventLog>(
            paginatedEvents,
            pagination.PageSize ?? 0,
            pagination.PageNumber ?? 0,
            totalRowCount);
    }

    private IEnumerable<VsaEventLog> PaginateEvents( List<VsaEventLog> events, DtoPaginationParams pagination)
    {
        IEnumerable<VsaEventLog> paginatedEvents = events;

        switch (pagination.Order)
        {
            case DtoOrderType.Asc:
                paginatedEvents = paginatedEvents.OrderBy(p => p.DateUtc);
                break;
            case DtoOrderType.Desc:
                paginatedEvents = paginatedEvents.OrderByDescending(p => p.DateUtc);
                break;
        }

        // Example: page 3 of size 20 skips 40 items. A null page number or size gives 0, and
        // nothing is skipped.
        var itemSkipCount = ((pagination.PageNumber - 1) * pagination.PageSize) ?? 0;

        if (itemSkipCount > 0)
        {
            paginatedEvents = paginatedEvents.Skip(itemSkipCount);
        }

        // A null or zero page size takes every remaining item.
        if (pagination.PageSize > 0)
        {
            paginatedEvents = paginatedEvents.Take(pagination.PageSize ?? 0);
        }

        return paginatedEvents;
    }

    private async Task OnEventLogAdded(EventMessage eventMessage)
    {
        var eventPayload = eventMessage.MapPayload<EventLogAddedEventArgs>();
        if (eventPayload == null)
        {
            _logger.Error($"Unsupported event data type. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}, PayloadType: {eventMessage.Payload?.GetType().FullName}]");
            return;
        }

        _logger.Debug($"Handling event log added event. [EventId: {eventPayload.Uid}, LastEventId: {eventPayload.LastEventUid}, SourceId: {eventMessage.SourceId}]");
        await HandleEventLogAdded(eventPayload);
    }

    /// <summary>
    /// Adds an event only if it follows that node's last cached event. An unknown node or a broken
    /// chain falls through to a full reload.
    /// </summary>
    private async Task HandleEventLogAdded(EventLogAddedEventArgs eventLogArgs)
    {
        string nodeId = eventLogArgs.NodeId;
        lock (_eventsSetLock)
        {
            if (_partnerLastEventUid.TryGetValue(nodeId, out VsaEventLog lastPartnerEvent))
            {
                // Нужно удостовериться, что у нас нету пропущенных событий.
                // Т.е. последнее сохраненное нами событие - записывалось ДО полученного события.
                if (lastPartnerEvent.Uid.ToString() == eventLogArgs.LastEventUid)
                {
                    // Moves the node's chain forward before the set insert, so the next event from
                    // that node is checked against this one even if this one is too old to enter
                    // the set.
                    lastPartnerEvent = eventLogArgs.Event;
                    _partnerLastEventUid[nodeId] = lastPartnerEvent;
                    var justAddedEvent = eventLogArgs.Event;
                    var minEvent = _eventsSet.Min;


                    // Accepts the event only if it is not older than the oldest cached one. When
                    // the set is empty, Min is null, and the comparer puts null first, so the
                    // result is -1 and the event is added.
                    if (_comparer.Compare(minEvent, justAddedEvent) < 1)
                    {
                        _eventsSet.Add(justAddedEvent);
                        // Holds the cache at its limit: a 1001st event pushes out the previous
                        // oldest event, the one read into minEvent before the add.
                        if (_eventsSet.Count > MaxActiveEventLogs)
                        {
                            _eventsSet.Remove(minEvent);
                        }
                    }

                    return;
                }
            }
        }

        // Reached when the node is unknown or an event was missed. The reload runs after the lock
        // is released, because await is not allowed inside a lock.
        await InitializeEventsAsync();
    }

    /// <summary>
    /// Loads the newest MaxActiveEventLogs events from all nodes and swaps in a new set, then
    /// rebuilds the per-node newest-event map from that set.
    /// </summary>
    private async Task InitializeEventsAsync()
    {
        var pagination = new DtoPaginationParams()
        {
            PageNumber = 1,
            PageSize = MaxActiveEventLogs,
            Order = DtoOrderType.Desc,
        };

        var events = await GetActiveEvents(pagination, string.Empty);

        var lastEvents = new SortedSet<VsaEventLog>(events.Items, _comparer);

        // Replaces the whole set reference instead of changing the old set, so readers holding the
        // lock keep a consistent old set until they finish.
        Interlocked.Exchange(ref _eventsSet, lastEvents);

        // For each node, the event with the greatest DateUtc becomes the reference for the chain
        // check in HandleEventLogAdded.
        var partnersLastEvents = _eventsSet
            .GroupBy(p => p.NodeId)
            .Select(p => p.MaxBy(eventInfo => eventInfo.DateUtc))
            .Where(p => p != null)
            .ToDictionary(p => p.NodeId, p => p);

        Interlocked.Exchange(ref _partnerLastEventUid, partnersLastEvents);
    }

    private async Task<DtoCollectionPage<VsaEventLog>> GetActiveEvents(DtoPaginationParams pagination, string nodeId)
    {
        var partnerServiceContext = await _partnerServiceContextProvider.GetCommandContextAsync();
        return await _eventLog.GetEvents(pagination, nodeId, partnerServiceContext);
    }

    /// <summary>
    /// Acts only on messages whose SourceId is the local appliance, and then reloads the whole
    /// cache so that the new node's events are included.
    /// </summary>
    private async Task OnPartnerNodeAdded(EventMessage eventMessage)
    {
        // Split brain proof. Обработка события, только для центрального узла
        if (eventMessage.SourceId != _applianceProvider.LocalStorageAppliance.Id)
            return;

        var eventPayload = eventMessage.MapPayload<ApplianceAddedEventArgs>();
        if (eventPayload == null)
        {
            _logger.Error($"Unsupported event data type. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}, PayloadType: {eventMessage.Payload?.GetType().FullName}]");
            return;
        }

        _logger.Debug($"Handling partner added event. [NodeId: {eventPayload.Appliance.Id}, NodeName: {eventPayload.Appliance.HostName}]");
        await HandlePartnerNodeAdded(eventPayload.Appliance);
    }
    /// <summary>
    /// Same SourceId filter as OnPartnerNodeAdded, but handled without awaiting, because this
    /// subscription uses the synchronous event.
    /// </summary>
    private void OnPartnerNodeRemoved(EventMessage eventMessage)
    {
        // Split brain proof. Обработка события, только для центрального узла
        if (eventMessage.SourceId != _applianceProvider.LocalStorageAppliance.Id)
            return;

        var eventPayload = eventMessage.MapPayload<ApplianceRemovedEventArgs>();
        if (eventPayload == null)
        {
            _logger.Error($"Unsupported event data type. [EventKey: {eventMessage.EventKey}, SourceId: {eventMessage.SourceId}, PayloadType: {eventMessage.Payload?.GetType().FullName}]");
            return;
        }

        _logger.Debug($"Handling partner removed event. [NodeId: {eventPayload.Appliance.Id}, NodeName: {eventPayload.Appliance.HostName}]");
        HandlePartnerNodeRemoved(eventPayload.Appliance);
    }

    private Task HandlePartnerNodeAdded(IStorageApplianceIdentity partnerNode)
    {
        return InitializeEventsAsync();
    }

    /// <summary>
    /// Drops the node from the chain map and all of its events from the set under one lock, so no
    /// reader sees one updated without the other.
    /// </summary>
    private void HandlePartnerNodeRemoved(IStorageApplianceIdentity partnerNode)
    {
        bool existingNodeRemoved;
        int removedEventsCount;
        lock (_eventsSetLock)
        {
            existingNodeRemoved = _partnerLastEventUid.Remove(partnerNode.Id);
            removedEventsCount = _eventsSet.RemoveWhere(p => p.NodeId == partnerNode.Id);
        }
        _logger.Info($"Partner events have been removed. [Successfully: {existingNodeRemoved}, Count: {removedEventsCount}]");
    }

    #endregion
    /// <summary>
    /// Puts null before non-null and otherwise sorts by ascending DateUtc, so the set runs from
    /// oldest to newest.
    /// </summary>
    private class EventLogComparer : IComparer<DtoEvent>
    {
        public int Compare(DtoEvent x, DtoEvent y)
        {
            // Проверка на null
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            // Сортировка по DateUtc
            return x.DateUtc.CompareTo(y.DateUtc);
        }

    }
}
