using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.EventsBus
{
	/// <summary>
	/// Keyed event bus; every subscription style hands the handler the actual event key, so one
	/// handler can serve many keys.
	/// </summary>
	public interface ITemplatedEventBus<TArgs>
	{
		/// <summary>
		/// Subscribes to events that are published on the bus with the specified key.
		/// </summary>
		IDisposable Subscribe(string key, Func<string, TArgs, CancellationToken, ValueTask> handler);

		/// <summary>
		/// Subscribes to events that are published on the bus with a key that matches the specified pattern.
		/// </summary>
		IDisposable SubscribePattern(string glob, Func<string, TArgs, CancellationToken, ValueTask> handler);

		/// <summary>
		/// Subscribes to events that are published on the bus with a key that matches the specified regular expression.
		/// </summary>
		IDisposable SubscribeRegex(Regex regex, Func<string, TArgs, CancellationToken, ValueTask> handler);

		/// <summary>
		/// Subscribes to events that are published on the bus with a key that satisfies the specified predicate.
		/// </summary>
		/// <param name="predicate">A test of the event key. Returns true if the event should be handled.</param>
		/// <param name="handler">Callback that receives (eventKey, payload, ct).</param>
		/// <returns>An IDisposable that unsubscribes the handler when disposed.</returns>
		IDisposable SubscribePredicate(Predicate<string> predicate, Func<string, TArgs, CancellationToken, ValueTask> handler);

		/// <summary>
		/// The key is matched against exact, glob, regex and predicate subscriptions; the token is
		/// passed on to each handler.
		/// </summary>
		ValueTask PublishAsync(string key, TArgs payload, CancellationToken ct = default);
	}
}
