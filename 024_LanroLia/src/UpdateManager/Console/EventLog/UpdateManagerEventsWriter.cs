/*
 * Serves as the update manager's event writer; every WriteEvent call throws NotSupportedException
 * instead of storing the event.
 */
using System;
using LanroLia.Common.EventLog;

namespace LanroLia.UpdateManager.Console.EventLog
{
    public class UpdateManagerEventsWriter : IEventWriter
    {
        #region IEventWriter implementation

        public void WriteEvent(EventInfo logEvent)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
