/*
 * Serves as the update manager's event reader and holds no events: GetEvent returns null for any
 * id, and all three GetEvents overloads return an empty sequence whatever time range or query they
 * receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.EventLog;

namespace LanroLia.UpdateManager.Console.EventLog
{
    public class UpdateManagerEventsReader : IEventReader
    {
        #region IEventReader implementation

        public EventInfo GetEvent(string eventId)
        {
            return null;
        }

        public IEnumerable<EventInfo> GetEvents()
        {
            return Enumerable.Empty<EventInfo>();
        }

        public IEnumerable<EventInfo> GetEvents(long fromTime, long toTime)
        {
            return Enumerable.Empty<EventInfo>();
        }

        public IEnumerable<EventInfo> GetEvents(EventQuery eventsQuery)
        {
            return Enumerable.Empty<EventInfo>();
        }

        #endregion
    }
}
