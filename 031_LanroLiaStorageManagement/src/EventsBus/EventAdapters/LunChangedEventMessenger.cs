/*
 * Splits LUN lifecycle events into an internal interface that raises them and a public one that
 * exposes a notifier for each. The raising interface inherits the notifier interface, so one
 * implementation serves both sides.
 */
using JetBrains.Annotations;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.EventsBus.EventAdapters
{
	internal interface ILunChangedEventMessenger
		: ILunChangedNotifier
	{
		public Task RaiseLunCreationStartedAsync(LunCreationStartedEventArgs args);

		public Task RaiseLunCreatedAsync(LunCreatedEventArgs args);

		/// <summary>
		/// HA component events are separate from whole-LUN creation and removal events, and
		/// subscribers must listen to both.
		/// </summary>
		public Task RaiseLunHaComponentCreatedAsync(LunHaComponentCreatedEventArgs args);

		/// <summary>
		/// Returns a Task like its siblings, despite having no Async suffix, so it should still be
		/// awaited.
		/// </summary>
		public Task RaiseLunCreationFailed(LunCreationFailedEventArgs args);

		public Task RaiseLunEditedAsync(LunChangedEventArgs args);

		public Task RaisePartnersAddedAsync(LunPartnersAddedEventArgs args);

		public Task RaisePartnersRemovedAsync(LunPartnersRemovedEventArgs args);

		public Task RaiseLunRemovedAsync(LunRemovedEventArgs args);

		public Task RaiseHaLunComponentRemovedAsync(HaLunComponentRemovedEventArgs args);
	}
	

	/// <summary>
	/// Each property matches one Raise method above, but subscribers receive an EventMessage
	/// instead of the typed args passed when the event was raised.
	/// </summary>
	public interface ILunChangedNotifier
	{
		[PublicAPI]
		IEventNotifier<EventMessage> OnLunCreationStarted { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnLunCreated { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnLunHaComponentCreated { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnLunCreationFailed { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnLunEdited { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnPartnersAdded { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnPartnersRemoved { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnLunRemoved { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnHaLunComponentRemoved { get; }
	}
}
