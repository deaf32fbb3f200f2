/*
 * Serves event-log and storage-alert reads for the REST layer. It sends named get commands to the
 * plugin through the base adapter and maps the replies to API models. The paged read forwards the
 * caller's pagination and node. The other event reads fetch one page with default pagination and a
 * null node, then filter that list in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.DTO.Events;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Event;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services.Implementations
{
    /// <summary>
    /// Event log pages and storage alerts through the plugin's GetPagedEvents and GetStorageAlerts
    /// commands; the other reads page through all events of this node.
    /// </summary>
    internal class LogEventServiceProvider : DataServiceAdapterBase, ILogEventServiceProvider
    {
        public LogEventServiceProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider) : base(sessionContext, pluginServiceProvider)
        {
        }

        public CollectionPageContainer<EventModel> GetEvents(PaginationParams pagination, string nodeId)
        {
            // The reply is a page of VsaEventLog; AsEventPage rewraps it as a DtoEvent page so the
            // map to CollectionPageContainer<EventModel> applies.
            var page = ExecuteGetCommand<DtoCollectionPage<VsaEventLog>>("GetPagedEvents", Mapper.Map<DtoPaginationParams>(pagination), nodeId);
            return Mapper.Map<CollectionPageContainer<EventModel>>(AsEventPage(page));
        }

        /// <summary>
        /// The plugin pages its events as VsaEventLog (the event with its node); the maps read DtoEvent pages.
        /// </summary>
        private static DtoCollectionPage<DtoEvent> AsEventPage(DtoCollectionPage<VsaEventLog> page)
            => page == null ? null : new DtoCollectionPage<DtoEvent>(page.Items, page.PageSize, page.PageNumber, page.TotalRowCount);

        public IEnumerable<AlertModel> GetAlerts(string nodeId)
        {
            // A null reply passes null items on to the map instead of throwing here.
            var alerts = ExecuteGetCommand<DtoList<DtoActionableStorageAlert>>("GetStorageAlerts", nodeId)?.Items;
            return Mapper.Map<IEnumerable<AlertModel>>(alerts);
        }

        public IEnumerable<EventModel> GetEvents()
        {
            // The request uses default-constructed pagination and a null node id, so the list
            // holds only what that one default page returns.
            var page = ExecuteGetCommand<DtoCollectionPage<VsaEventLog>>("GetPagedEvents", new DtoPaginationParams(), null);
            return Mapper.Map<IEnumerable<EventModel>>(AsEventPage(page)?.Items);
        }

        public EventModel GetEvent(string paramsValue)
        {
            // Linear search by Id over that list; null when no event matches.
            return GetEvents().FirstOrDefault(p => p.Id == paramsValue);
        }

        public IEnumerable<EventModel> GetEvents(DateTime fromTime, DateTime toTime)
        {
            // Both bounds are inclusive: an event created exactly at fromTime or toTime is kept.
            // The filter runs only when the caller enumerates.
            return GetEvents().Where(p => p.CreationTime >= fromTime && p.CreationTime <= toTime);
        }
    }
}
