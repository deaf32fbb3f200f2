/*
 * Event arguments that hold an EventInfo and expose its source identity through a shortcut
 * property.
 */
using System;

namespace LanroLia.Common.EventLog
{
    public class WriteEventArgs : EventArgs
    {
        public WriteEventArgs(EventInfo eventInfo)
        {
            this.EventInfo = eventInfo;
        }

        public EventSourceIdentity EventSourceIdentity
        {
            get { return this.EventInfo.SourceIdentity; }
        }

        public EventInfo EventInfo { get; }
    }
}
