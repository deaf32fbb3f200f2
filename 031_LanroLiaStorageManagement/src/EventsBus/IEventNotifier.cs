using System;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace LanroLia.Storage.Management.EventsBus
{
	/// <summary>
	/// Covariant in T, so a notifier of a derived EventArgs can be used where a base type is
	/// expected.
	/// </summary>
	public interface IEventNotifier<out T> where T : EventArgs
	{
		/// <summary>
		/// The template key of the event, for example, "lanrolia:vv:created" or "lanrolia:vv".
		/// </summary>
		public string Key { get; }

		/// <summary>
		/// The synchronous event handler. Useful for simple event handling. 
		/// For complex event handling, use <see cref="OnEventReceivedAsync"/>.
		/// </summary>
		[PublicAPI]
		public event Action<T> OnEventReceived;

		/// <summary>
		/// The asynchronous event handler. Useful for complex event handling,
		/// for example, when you need to perform asynchronous operations.
		/// </summary>
		[PublicAPI]
		public event Func<T, Task> OnEventReceivedAsync;
	}
}
