using System.Linq;
using NLog;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Events
{
    /// <summary>
    /// Audit log of the REST provider (logins, logoffs): each entry goes to the "EventLog" logger
    /// with its code, severity, the metadata entries and the message.
    /// </summary>
    public class EventLog
    {
        private readonly ILogger _logger = LogManager.GetLogger("EventLog");

        public void WriteEntry(EEventCode eventCode, ICommandMetadata metadata, ELogEventSeverity severity, string message)
        {
            var level = severity == ELogEventSeverity.Error ? LogLevel.Error
                : severity == ELogEventSeverity.Warning ? LogLevel.Warn : LogLevel.Info;
            var data = metadata?.MetadataCollection == null ? string.Empty
                : string.Join(", ", metadata.MetadataCollection.Select(p => $"{p.Key}='{p.Value}'"));
            _logger.Log(level, $"[{eventCode}] {message} [{data}]");
        }
    }
}
