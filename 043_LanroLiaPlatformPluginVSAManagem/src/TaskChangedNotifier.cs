using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Storage.Management.EventsBus;

namespace LanroLia.Platform.Plugin.VSAManagement
{
    /// <summary>
    /// The task events on the storage library's event bus (TaskAddedEventKey, TaskChangedEventKey).
    /// </summary>
    internal class TaskChangedNotifier : ITaskChangedNotifier
    {
        /// <summary>
        /// Each notifier is created once, so all subscribers of a property share it for this
        /// object's lifetime.
        /// </summary>
        public TaskChangedNotifier(EventMessenger messenger)
        {
            OnTaskAdded = messenger.CreateNotifier(EventKeys.TaskAddedEventKey);
            OnTaskChanged = messenger.CreateNotifier(EventKeys.TaskChangedEventKey);
        }

        public IEventNotifier<EventMessage> OnTaskAdded { get; }

        public IEventNotifier<EventMessage> OnTaskChanged { get; }
    }
}
