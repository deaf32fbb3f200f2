/*
 * A generic publish/subscribe bus in which every subscription is a predicate on the key plus an
 * async handler. Exact, glob and regex subscriptions all reduce to predicates. Publishing copies
 * the matching subscriptions under the lock, then awaits their handlers one at a time, in
 * subscription order, outside the lock. Disposing a subscription removes it from the list.
 */
using System.Text.RegularExpressions;
using System.Threading;

namespace LanroLia.Storage.Management.EventsBus
{
    /// <summary>
    /// The in-process event bus: each subscription tests the published key (exact, glob, regex or predicate) and
    /// matching handlers run in the order they subscribed.
    /// </summary>
    public class TemplatedEventBus<TArgs> : ITemplatedEventBus<TArgs>
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public IDisposable Subscribe(string key, Func<string, TArgs, CancellationToken, ValueTask> handler)
            => SubscribePredicate(k => k == key, handler);

        public IDisposable SubscribePattern(string glob, Func<string, TArgs, CancellationToken, ValueTask> handler)
            => SubscribeRegex(new Regex("^" + Regex.Escape(glob).Replace("\\*", ".*").Replace("\\?", ".") + "$"), handler);

        public IDisposable SubscribeRegex(Regex regex, Func<string, TArgs, CancellationToken, ValueTask> handler)
            => SubscribePredicate(regex.IsMatch, handler);

        public IDisposable SubscribePredicate(Predicate<string> predicate, Func<string, TArgs, CancellationToken, ValueTask> handler)
        {
            var subscription = new Subscription(this, predicate, handler);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription;
        }

        public async ValueTask PublishAsync(string key, TArgs payload, CancellationToken ct = default)
        {
            List<Subscription> matching;
            // Copying under the lock lets handlers subscribe or dispose while they run. A
            // subscription added or removed during a publish does not change who receives that
            // message.
            lock (_subscriptions)
                matching = _subscriptions.Where(s => s.Predicate(key)).ToList();
            foreach (var subscription in matching)
                await subscription.Handler(key, payload, ct);
        }

        private sealed class Subscription : IDisposable
        {
            private readonly TemplatedEventBus<TArgs> _bus;

            public Subscription(TemplatedEventBus<TArgs> bus, Predicate<string> predicate, Func<string, TArgs, CancellationToken, ValueTask> handler)
            {
                _bus = bus;
                Predicate = predicate;
                Handler = handler;
            }

            public Predicate<string> Predicate { get; }

            public Func<string, TArgs, CancellationToken, ValueTask> Handler { get; }

            public void Dispose()
            {
                // Removing a subscription that is already gone does nothing, so disposing twice is
                // harmless.
                lock (_bus._subscriptions)
                    _bus._subscriptions.Remove(this);
            }
        }
    }
}
