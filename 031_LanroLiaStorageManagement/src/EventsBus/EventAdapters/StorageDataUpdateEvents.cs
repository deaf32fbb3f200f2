using JetBrains.Annotations;
using System;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.EventsBus.EventAdapters
{
	/// <summary>
	/// Messenger flavour of the refresh-cycle events, raised once at the start and once at the end
	/// of a data refresh.
	/// </summary>
	internal interface IStorageDataUpdateEventMessenger
		: IStorageDataUpdateNotifier
	{
		public Task RaiseDataUpdateStartedAsync();

		public Task RaiseDataUpdatedAsync(StorageDataUpdateEventArgs dataUpdateEventArgs);
	}

	/// <summary>
	/// Publisher flavour: the start call returns a generation number that the matching completion
	/// overload can carry.
	/// </summary>
	internal interface IStorageDataUpdateEventPublisher
	{
		/// <summary>
		/// Raises the data update lifecycle started event.
		/// </summary>
		/// <returns>A task tracking asynchronous publish completion.</returns>
		/// <remarks>
		/// This event is not suppressed and represents the full refresh-cycle boundary
		/// contract regardless of store/context structural change outcomes.
		/// </remarks>
		public Task<long> RaiseDataUpdateStartedAsync();

		/// <summary>
		/// Raises the data update lifecycle completed event.
		/// </summary>
		/// <returns>A task tracking asynchronous publish completion.</returns>
		/// <remarks>
		/// This event is not suppressed and is expected for every refresh cycle so
		/// downstream consumers can treat completion as a canonical signal.
		/// </remarks>
		public Task RaiseDataUpdatedAsync();

        /// <summary>
        /// Raises the data update lifecycle completed event.
        /// </summary>
        /// <returns>A task tracking asynchronous publish completion.</returns>
        /// <remarks>
        /// This event is not suppressed and is expected for every refresh cycle so
        /// downstream consumers can treat completion as a canonical signal.
        /// </remarks>
        public Task RaiseDataUpdatedAsync(long generation);
	}
	/// <summary>
	/// Plain .NET events with async delegates; raising them awaits only what the caller chooses to
	/// await from the delegates.
	/// </summary>
	internal interface IStorageDataUpdateEvents
	{
		public event Func<Task> DataUpdateStarted;

		public event Func<Task> DataUpdated;
	}

	/// <summary>
	/// Bus-backed notifiers for the same start and completion boundaries as the publisher above.
	/// </summary>
	internal interface IStorageDataUpdateNotifier
	{
		[PublicAPI]
		IEventNotifier<EventMessage> OnDataUpdateStarted { get; }

		[PublicAPI]
		IEventNotifier<EventMessage> OnDataUpdated { get; }
	}
}
