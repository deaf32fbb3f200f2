using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using RemoteNodeClient;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;
using LanroLia.Storage.Management.Helpers.CommandContext;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;
using LanroLia.Storage.Management.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using EventModel = RENVITEC.InterfaceProvider.Rest.Api.Models.EventModel;
using PaginationParams = RENVITEC.InterfaceProvider.Rest.Api.Models.PaginationParams;

namespace LanroLia.Platform.Plugin.VSAManagement;

/// <summary>
/// The remote events provider.
/// </summary>
internal class RemoteEventsProvider : IRemoteEventsProvider
{
    private IPartnerClientsCache _partnerClientCache;
    private Storage.Management.IStorageManager _storageManager;
    private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
    /// <summary>
    /// The maximum page size for requests to remote nodes.
    /// </summary>
    private const int MaxRemotePageSize = 1000;

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteEventsProvider" /> class.
    /// </summary>
    /// <param name="partnerClientCache">The partner client cache.</param>
    /// <param name="storageManager"> The storage manager. </param>
    public RemoteEventsProvider(IPartnerClientsCache partnerClientCache, Storage.Management.IStorageManager storageManager)
    {
        _partnerClientCache = partnerClientCache;
        _storageManager = storageManager;
    }

    /// <summary>
    /// Gets events from all remote nodes asynchronously.
    /// </summary>
    /// <param name="pagination">The pagination parameters.</param>
    /// <param name="context">The command context.</param>
    /// <returns>The task representing the asynchronous operation.</returns>
    public async Task<DtoCollectionPage<VsaEventLog>> GetEventsFromRemoteNodes(DtoPaginationParams pagination, ICommandContext context)
    {
        _logger.Debug("Get events from all remote nodes. Pagination: " + pagination.ToJsonNew());
        // The local appliance is excluded by Id, so only other nodes are queried, all
        // concurrently.
        var remoteNodes = _storageManager.StorageAppliances.Values.Where(p => p.Id != _storageManager.LocalStorageAppliance.Id).ToList();

        var getEventsTasks = remoteNodes.Select(remoteNode =>
        {
            var partner = GetPartnerClientOrCreate(remoteNode.Id, GetUserContext(context));
            return GetAllEventsForNodeAsync(partner, pagination, remoteNode.Id);
        }).ToList();

        await Task.WhenAll(getEventsTasks);

        // Safe to read Result here because WhenAll has already completed every task.
        // GetRemoteEventsAsync catches its own exceptions, so no task is expected to fault.
        var eventsCollections = getEventsTasks.Select(p => p.Result).ToList();
        var eventLogs = eventsCollections.SelectMany(p => p.Items).ToList();

        _logger.Debug("Receiving events from all remote nodes is completed.");

        // Items from every node are concatenated without sorting. The total row count is the sum
        // of each node's reported total.
        return new DtoCollectionPage<VsaEventLog>(eventLogs, pagination.PageSize.GetValueOrDefault(), pagination.PageNumber.GetValueOrDefault(), eventsCollections.Sum(p => p.TotalRowCount));
    }

    /// <summary>
    /// Gets all events for a specific node asynchronously.
    /// </summary>
    /// <param name="remoteClient">The remote client.</param>
    /// <param name="pagination">The pagination parameters.</param>
    /// <param name="nodeId">The node ID.</param>
    /// <returns>The task representing the asynchronous operation.</returns>
    private async Task<DtoCollectionPage<VsaEventLog>> GetAllEventsForNodeAsync(IPartnerNodeClient remoteClient, DtoPaginationParams pagination,
        string nodeId)
    {
        // A missing page size becomes 0, which takes the single-request path with the original
        // pagination unchanged.
        var totalNeeded = pagination.PageSize ?? 0;

        // If the requested page size is within the remote limit, make a single request
        if (totalNeeded <= MaxRemotePageSize)
        {
            var result = await GetRemoteEventsAsync(remoteClient, pagination, nodeId);
            return new DtoCollectionPage<VsaEventLog>(
                result.Collection?.Select(MapRemoteClientEvent) ?? Array.Empty<VsaEventLog>(),
                pagination.PageSize.GetValueOrDefault(),
                pagination.PageNumber.GetValueOrDefault(),
                result.TotalRowCount);
        }

        // For larger requests, use batched fetching with fixed MAX_PAGE_SIZE
        var allEvents = new List<VsaEventLog>();
        var totalRowCount = 0;
        var pageOffset = (pagination.PageNumber.GetValueOrDefault(1) - 1) * totalNeeded;
        var skipCount = pageOffset % MaxRemotePageSize;
        var firstBatchPage = pageOffset / MaxRemotePageSize + 1;
        var batchPage = firstBatchPage;

        // Loops until the requested count is reached or a batch comes back empty. Failed or
        // offline fetches also return an empty container, so an error mid-way ends the loop with a
        // partial list rather than throwing.
        while (allEvents.Count < totalNeeded)
        {
            // Each batch asks for MaxRemotePageSize items, and only the items inside the requested
            // page are kept. For example, a page size of 2500 gives batches of 1000, 1000 and 1000.
            var batchSize = MaxRemotePageSize;
            var batchPagination = new DtoPaginationParams
            {
                Order = pagination.Order,
                PageSize = batchSize,
                PageNumber = batchPage
            };

            var result = await GetRemoteEventsAsync(remoteClient, batchPagination, nodeId);
            var batchEvents = result.Collection?.Select(MapRemoteClientEvent).ToList() ?? new List<VsaEventLog>();

            // Only the first batch's total is kept. Later batches are assumed to report the same
            // total count.
            if (batchPage == firstBatchPage)
            {
                totalRowCount = result.TotalRowCount;
            }

            if (!batchEvents.Any())
            {
                break; // No more events available
            }

            allEvents.AddRange(batchEvents.Skip(skipCount).Take(totalNeeded - allEvents.Count));
            skipCount = 0;
            batchPage++;
        }

        return new DtoCollectionPage<VsaEventLog>(
            allEvents,
            pagination.PageSize.GetValueOrDefault(),
            pagination.PageNumber.GetValueOrDefault(),
            totalRowCount);
    }

    /// <summary>
    /// Gets remote events from a specific node by node ID asynchronously.
    /// </summary>
    /// <param name="pagination">The pagination parameters.</param>
    /// <param name="nodeId">The node ID.</param>
    /// <param name="context">The command context.</param>
    /// <returns>The task representing the asynchronous operation.</returns>
    public async Task<DtoCollectionPage<VsaEventLog>> GetRemoteEvents(DtoPaginationParams pagination, string nodeId, ICommandContext context)
    {
        _logger.Debug("Get remote events. Pagination: " + pagination.ToJsonNew() + ", NodeId: " + nodeId);

        var remotePartnerNode = GetPartnerClientOrCreate(nodeId, GetUserContext(context));

        var eventLogs = (await GetRemoteEventsAsync(remotePartnerNode, pagination, nodeId)).Collection?
                        .Select(MapRemoteClientEvent).ToList() ?? new List<VsaEventLog>();

        // The page describes exactly what was returned, with page size and total both equal to the
        // item count and the page number fixed at 1. The remote total row count is not used.
        return new DtoCollectionPage<VsaEventLog>(eventLogs, eventLogs.Count, 1, eventLogs.Count);
    }

    /// <summary>
    /// Gets the remote events asynchronously.
    /// </summary>
    /// <param name="remoteClient">The remote client.</param>
    /// <param name="pagination">The pagination parameters.</param>
    /// <param name="nodeId">The node ID.</param>
    /// <returns>The task representing the asynchronous operation returning a CollectionPageContainer.</returns>
    private async Task<CollectionPageContainer<EventModel>> GetRemoteEventsAsync(IPartnerNodeClient remoteClient, DtoPaginationParams pagination,
        string nodeId)
    {
        try
        {
            // Check if the node is online
            var node = _storageManager.StorageAppliances[nodeId];
            // Offline nodes return an empty container, which has no items, instead of being
            // called.
            if (node.Status == ApplianceStatusEnum.Offline)
            {
                _logger.Warn(
                    $"Skip loading events from the remote node '{node.HostName}'. The node is offline. [NodeId: {node.Id}]");
                return new CollectionPageContainer<EventModel>();
            }

            var remotePagination = new RENVITEC.InterfaceProvider.Rest.Api.Models.PaginationParams
            {
                Order = (OrderType?)pagination.Order,
                PageNumber = pagination.PageNumber,
                PageSize = pagination.PageSize
            };

            return await remoteClient.GetEventsAsync(remotePagination, nodeId);
        }
        catch (Exception e)
        {
            _logger.Error($"The error of the get events from node '{nodeId}'. Message: {e.Message}");
            _logger.Debug($"Stack trace: {e.StackTrace}");

            return new CollectionPageContainer<EventModel>();
        }
    }

    /// <summary>
    /// Maps the remote client event to the local event model.
    /// </summary>
    /// <param name="eventModel">The remote client event model.</param>
    /// <returns>The local event model.</returns>
    private VsaEventLog MapRemoteClientEvent(EventModel eventModel)
    {
        // An unparsable or missing event code leaves eventCode at 0 instead of failing the
        // mapping.
        UInt64.TryParse(eventModel.EventCode, out var eventCode);

        var dtoEvent = new DtoEvent
        {
            Uid = eventModel.Id,
            DateUtc = eventModel.CreationTime,
            EventCode = eventCode,
            SourceIdentity = new DtoEventSourceIdentity(eventModel.EventSource, eventModel.EventSourceName),
            Severity = eventModel.EventSeverity,
            Message = new DtoEventMessage
            {
                MessageTemplate = eventModel.Message
            },
            Parameters = new List<DtoEventParameter>
            {
                new DtoEventParameter("param", eventModel.Message),
                new DtoEventParameter("node_name", eventModel.NodeName),
                new DtoEventParameter("node_id", eventModel.NodeId),
                new DtoEventParameter("entity_type_info", eventModel.Provider?.Name ?? string.Empty),
                new DtoEventParameter("type_info", eventModel.EventObjectType),
                new DtoEventParameter("entity_name", eventModel.EntityName),
                new DtoEventParameter("SourceType", eventModel.EventSource)
            }
        };

        // The event is attributed to the node id carried in the event itself, not the node id that
        // was queried.
        return VsaEventLog.CreateInstance(eventModel.NodeId, dtoEvent);
    }

    /// <summary>
    /// Gets the partner client or creates it if it doesn't exist.
    /// </summary>
    /// <param name="nodeId">The node ID.</param>
    /// <param name="userContext">The user context.</param>
    /// <returns>The partner node client.</returns>
    private IPartnerNodeClient GetPartnerClientOrCreate(string nodeId, UserContext userContext)
    {
        return _partnerClientCache.GetPartnerClientOrCreate(nodeId, userContext);
    }

    /// <summary>
    /// Gets the user context.
    /// </summary>
    /// <param name="context">The command context.</param>
    /// <returns>The user context.</returns>
    private UserContext GetUserContext(ICommandContext context)
    {
        return context.GetUserContext();
    }
}
