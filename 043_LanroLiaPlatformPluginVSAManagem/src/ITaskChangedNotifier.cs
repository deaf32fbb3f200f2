using LanroLia.Storage.Management.EventsBus;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// Raised when a node adds or changes a task; the message payload is a TaskAddedEventArgs or TaskChangedEventArgs.
    /// </summary>
    internal interface ITaskChangedNotifier
    {
        IEventNotifier<EventMessage> OnTaskAdded { get; }

        IEventNotifier<EventMessage> OnTaskChanged { get; }
    }
}
