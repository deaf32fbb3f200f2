/*
 * Query contract for logged events and per-node alerts. Events can be fetched all at once, singly
 * by a string value, by time window, or as one page of a node's events.
 */
using System;
using System.Collections.Generic;
using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Services {
  public interface ILogEventServiceProvider {
    
    IEnumerable<EventModel>GetEvents();
    IEnumerable<AlertModel> GetAlerts(string nodeId);

    EventModel GetEvent(string paramsValue);

    IEnumerable<EventModel> GetEvents(DateTime fromTime, DateTime toTime);
    CollectionPageContainer<EventModel> GetEvents(PaginationParams pagination, string nodeId);
  }
}
