using System;
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog
{
    /// <summary>
    /// One page of the events of all nodes: each node gives its events up to the end of the page asked for, in
    /// the page's order; they are merged by date and the page is cut from the merge. The total is the sum of the
    /// nodes' totals.
    /// </summary>
    internal class EventsAllNodesAggregator
    {
        private readonly IRemoteEventsProvider _remoteEventsProvider;
        private readonly Func<DtoPaginationParams, DtoCollectionPage<VsaEventLog>> _getLocalEvents;

        public EventsAllNodesAggregator(IRemoteEventsProvider remoteEventsProvider,
            Func<DtoPaginationParams, DtoCollectionPage<VsaEventLog>> getLocalEvents)
        {
            _remoteEventsProvider = remoteEventsProvider;
            _getLocalEvents = getLocalEvents;
        }

        public async Task<DtoCollectionPage<VsaEventLog>> GetEvents(DtoPaginationParams pagination, ICommandContext context)
        {
            var pageNumber = Math.Max(pagination.PageNumber ?? 1, 1);
            var pageSize = pagination.PageSize ?? 0;
            // Every node is asked for its first pageNumber * pageSize events (a page size of 0 means all of them).
            var nodesPagination = new DtoPaginationParams
            {
                PageNumber = 1,
                PageSize = pageSize * pageNumber,
                Order = pagination.Order
            };

            var remoteEvents = await _remoteEventsProvider.GetEventsFromRemoteNodes(nodesPagination, context);
            var localEvents = _getLocalEvents(nodesPagination);

            var allEvents = localEvents.Concat(remoteEvents);
            allEvents = pagination.Order.GetValueOrDefault() == DtoOrderType.Asc
                ? allEvents.OrderBy(p => p.DateUtc)
                : allEvents.OrderByDescending(p => p.DateUtc);
            if (pageSize > 0)
                allEvents = allEvents.Skip((pageNumber - 1) * pageSize).Take(pageSize);

            return new DtoCollectionPage<VsaEventLog>(allEvents.ToList(), pageSize, pagination.PageNumber ?? 0,
                localEvents.TotalRowCount + remoteEvents.TotalRowCount);
        }
    }
}
