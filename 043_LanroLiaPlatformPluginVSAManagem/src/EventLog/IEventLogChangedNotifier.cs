using System.Threading.Tasks;
using LanroLia.Storage.Management.EventsBus;

namespace LanroLia.Platform.Plugin.VSAManagement.EventLog
{
    /// <summary>
    /// Raised when a node writes an event to its event log; the message payload is an EventLogAddedEventArgs.
    /// </summary>
    internal interface IEventLogChangedNotifier
    {
        IEventNotifier<EventMessage> OnEventLogAdded { get; }
    }

    internal interface IEventLogChangedEventMessenger : IEventLogChangedNotifier
    {
        Task RaiseEventLogAddedAsync(EventLogAddedEventArgs args);
    }
}
