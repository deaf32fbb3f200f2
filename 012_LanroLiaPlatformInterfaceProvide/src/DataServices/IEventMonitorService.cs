/*
 * Internal contract that returns the events matching an event data query.
 */
using System.Collections.Generic;

using RENVITEC.InterfaceProvider.Rest.Api.Models;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices
{
    internal interface IEventMonitorService
    {
        IEnumerable<EventModel> GetEvents(EventDataQuery query);
    }
}
