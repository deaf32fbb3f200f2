using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.EventLog;
using LanroLia.Common.Services;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Events
{
    /// <summary>
    /// Audit log of the REST provider (logins, logoffs): each entry goes to the platform's event log, which the
    /// events route reads, under the provider's own source with its code, severity and the message.
    /// </summary>
    public class EventLog
    {
        private static readonly EventSourceIdentity EventSourceInfo = new EventSourceIdentity("5E0B2C8A-6F41-4C36-9D7E-2B1A4F8C3E17", "VSAManagmentRestProvider");
        private readonly EventLogger _eventLogger;

        public EventLog(IPlatform platform)
        {
            _eventLogger = platform.Services.GetService<ILogEventsService>().GetLogger(EventSourceInfo);
        }

        public void WriteEntry(EEventCode eventCode, ICommandMetadata metadata, ELogEventSeverity severity, string message)
        {
            _eventLogger.WriteEntry((ulong)eventCode, severity, metadata, localizeArgs: message);
        }
    }
}
