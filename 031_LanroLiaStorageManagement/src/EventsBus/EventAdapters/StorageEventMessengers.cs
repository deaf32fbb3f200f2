/*
 * Defines the bus keys of appliance and volume events, and two messengers that publish under those
 * keys and expose one notifier per key. Each messenger builds its notifiers in its constructor
 * through the shared EventMessenger, which subscribes a new EventNotifier to the bus for every
 * key. Raising wraps the payload in an EventMessage stamped with the messenger's source id, and
 * the returned task completes after every matching handler has run.
 */
namespace LanroLia.Storage.Management.EventsBus.EventAdapters
{
    /// <summary>
    /// Event-bus keys of the storage library.
    /// </summary>
    public abstract class StorageEventKeys : CommonEventKeys
    {
        /// <summary>
        /// These strings are matched exactly by Subscribe, and they also arrive as EventKey on
        /// messages queued by the EventReceiver. If one side renames a key, senders and receivers
        /// using the old value no longer meet.
        /// </summary>
        public const string ApplianceAddedEventKey = "appliance.added";
        public const string ApplianceRemovedEventKey = "appliance.removed";
        public const string LunCreationStartedEventKey = "lun.creationStarted";
        public const string LunCreatedEventKey = "lun.created";
        public const string LunHaComponentCreatedEventKey = "lun.haComponentCreated";
        public const string LunCreationFailedEventKey = "lun.creationFailed";
        public const string LunEditedEventKey = "lun.edited";
        public const string LunPartnersAddedEventKey = "lun.partnersAdded";
        public const string LunPartnersRemovedEventKey = "lun.partnersRemoved";
        public const string LunRemovedEventKey = "lun.removed";
        public const string HaLunComponentRemovedEventKey = "lun.haComponentRemoved";
    }

    internal class ApplianceChangedEventMessenger : IApplianceChangedEventMessenger
    {
        /// <summary>
        /// Kept for raising; the notifiers need it only in the constructor.
        /// </summary>
        private readonly EventMessenger _messenger;

        public ApplianceChangedEventMessenger(EventMessenger messenger)
        {
            _messenger = messenger;
            // Each messenger instance subscribes its own notifiers, so a second instance adds a
            // second set of subscriptions on the bus.
            OnApplianceAdded = messenger.CreateNotifier(StorageEventKeys.ApplianceAddedEventKey);
            OnApplianceRemoved = messenger.CreateNotifier(StorageEventKeys.ApplianceRemovedEventKey);
        }

        public IEventNotifier<EventMessage> OnApplianceAdded { get; }
        public IEventNotifier<EventMessage> OnApplianceRemoved { get; }

        /// <summary>
        /// The awaited task also carries any exception a handler throws, and that exception stops
        /// the handlers after it.
        /// </summary>
        public Task RaiseApplianceAddedEventAsync(ApplianceAddedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.ApplianceAddedEventKey, args);

        public Task RaiseApplianceRemovedEventAsync(ApplianceRemovedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.ApplianceRemovedEventKey, args);
    }

    internal class LunChangedEventMessenger : ILunChangedEventMessenger
    {
        private readonly EventMessenger _messenger;

        public LunChangedEventMessenger(EventMessenger messenger)
        {
            _messenger = messenger;
            // Created once per key. Handlers attached to these receive every message of that key,
            // including those the event receiver publishes.
            OnLunCreationStarted = messenger.CreateNotifier(StorageEventKeys.LunCreationStartedEventKey);
            OnLunCreated = messenger.CreateNotifier(StorageEventKeys.LunCreatedEventKey);
            OnLunHaComponentCreated = messenger.CreateNotifier(StorageEventKeys.LunHaComponentCreatedEventKey);
            OnLunCreationFailed = messenger.CreateNotifier(StorageEventKeys.LunCreationFailedEventKey);
            OnLunEdited = messenger.CreateNotifier(StorageEventKeys.LunEditedEventKey);
            OnPartnersAdded = messenger.CreateNotifier(StorageEventKeys.LunPartnersAddedEventKey);
            OnPartnersRemoved = messenger.CreateNotifier(StorageEventKeys.LunPartnersRemovedEventKey);
            OnLunRemoved = messenger.CreateNotifier(StorageEventKeys.LunRemovedEventKey);
            OnHaLunComponentRemoved = messenger.CreateNotifier(StorageEventKeys.HaLunComponentRemovedEventKey);
        }

        public IEventNotifier<EventMessage> OnLunCreationStarted { get; }
        public IEventNotifier<EventMessage> OnLunCreated { get; }
        public IEventNotifier<EventMessage> OnLunHaComponentCreated { get; }
        public IEventNotifier<EventMessage> OnLunCreationFailed { get; }
        public IEventNotifier<EventMessage> OnLunEdited { get; }
        public IEventNotifier<EventMessage> OnPartnersAdded { get; }
        public IEventNotifier<EventMessage> OnPartnersRemoved { get; }
        public IEventNotifier<EventMessage> OnLunRemoved { get; }
        public IEventNotifier<EventMessage> OnHaLunComponentRemoved { get; }

        public Task RaiseLunCreationStartedAsync(LunCreationStartedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.LunCreationStartedEventKey, args);
        public Task RaiseLunCreatedAsync(LunCreatedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.LunCreatedEventKey, args);
        public Task RaiseLunHaComponentCreatedAsync(LunHaComponentCreatedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.LunHaComponentCreatedEventKey, args);
        public Task RaiseLunCreationFailed(LunCreationFailedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.LunCreationFailedEventKey, args);
        /// <summary>
        /// The edited event takes LunChangedEventArgs; no separate args type exists for it.
        /// </summary>
        public Task RaiseLunEditedAsync(LunChangedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.LunEditedEventKey, args);
        public Task RaisePartnersAddedAsync(LunPartnersAddedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.LunPartnersAddedEventKey, args);
        public Task RaisePartnersRemovedAsync(LunPartnersRemovedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.LunPartnersRemovedEventKey, args);
        public Task RaiseLunRemovedAsync(LunRemovedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.LunRemovedEventKey, args);
        public Task RaiseHaLunComponentRemovedAsync(HaLunComponentRemovedEventArgs args) => _messenger.RaiseAsync(StorageEventKeys.HaLunComponentRemovedEventKey, args);
    }
}
