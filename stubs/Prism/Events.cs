// Stand-in for Prism 6 Prism.Events: event aggregator with PubSubEvent<T>, subscription tokens and the
// UI-thread / background-thread delivery options.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    /// <summary>Thread on which a subscriber is called.</summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    /// <summary>Identifies one subscription; disposing it unsubscribes.</summary>
    public sealed class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        private readonly Guid token = Guid.NewGuid();
        private Action<SubscriptionToken> unsubscribeAction;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            this.unsubscribeAction = unsubscribeAction;
        }

        public bool Equals(SubscriptionToken other) => other != null && token.Equals(other.token);

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || Equals(obj as SubscriptionToken);

        public override int GetHashCode() => token.GetHashCode();

        public void Dispose()
        {
            unsubscribeAction?.Invoke(this);
            unsubscribeAction = null;
        }
    }

    /// <summary>One subscriber of an event.</summary>
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>Returns the action that delivers the payload, or null when the subscriber filters it out.</summary>
        Action<object[]> GetExecutionStrategy();
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Keeps one instance of each event type; events deliver UI-thread subscriptions through the
    /// synchronization context of the thread that created the aggregator.</summary>
    [Export(typeof(IEventAggregator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = syncContext };
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>Base of all events: holds the subscriptions.</summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        /// <summary>Context used for ThreadOption.UIThread; when null the WPF dispatcher of the application
        /// is used, and without one the subscriber is called on the publisher's thread.</summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected ICollection<IEventSubscription> Subscriptions => subscriptions;

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            if (eventSubscription == null)
                throw new ArgumentNullException(nameof(eventSubscription));
            eventSubscription.SubscriptionToken = new SubscriptionToken(Unsubscribe);
            lock (subscriptions)
                subscriptions.Add(eventSubscription);
            return eventSubscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            List<Action<object[]>> strategies;
            lock (subscriptions)
                strategies = subscriptions.Select(s => s.GetExecutionStrategy()).Where(s => s != null).ToList();
            foreach (var strategy in strategies)
                strategy(arguments);
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                var subscription = subscriptions.FirstOrDefault(s => s.SubscriptionToken.Equals(token));
                if (subscription != null)
                    subscriptions.Remove(subscription);
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (subscriptions)
                return subscriptions.Any(s => s.SubscriptionToken.Equals(token));
        }

        internal SynchronizationContext UiContext()
        {
            if (SynchronizationContext != null)
                return SynchronizationContext;
            try
            {
                return WpfContext();
            }
            catch (Exception ex) when (ex is System.IO.FileNotFoundException || ex is System.IO.FileLoadException || ex is TypeLoadException)
            {
                // No WPF here (e.g. under Mono): deliver on the publisher's thread.
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static SynchronizationContext WpfContext()
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            return dispatcher == null ? null : new System.Windows.Threading.DispatcherSynchronizationContext(dispatcher);
        }
    }

    /// <summary>Subscription of an Action&lt;T&gt; with an optional filter, called on the chosen thread.</summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly Action<TPayload> action;
        private readonly Predicate<TPayload> filter;
        private readonly ThreadOption threadOption;
        private readonly EventBase owner;

        public EventSubscription(EventBase owner, Action<TPayload> action, Predicate<TPayload> filter, ThreadOption threadOption)
        {
            this.owner = owner;
            this.action = action ?? throw new ArgumentNullException(nameof(action));
            this.filter = filter;
            this.threadOption = threadOption;
        }

        public Action<TPayload> Action => action;

        public Predicate<TPayload> Filter => filter;

        public SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Here the filter is checked inside the returned action, so this never returns null. Prism
        /// returns null for a weakly held subscriber that has been collected, and that cannot
        /// happen while subscribers are held strongly.
        /// </summary>
        public Action<object[]> GetExecutionStrategy()
        {
            return arguments =>
            {
                var payload = arguments != null && arguments.Length > 0 && arguments[0] != null ? (TPayload)arguments[0] : default(TPayload);
                if (filter != null && !filter(payload))
                    return;
                switch (threadOption)
                {
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    // Prism 6 already throws InvalidOperationException at Subscribe when a
                    // UIThread subscription has no synchronization context. This stub accepts such
                    // a subscription and, when UiContext finds no context, calls the subscriber on
                    // the publisher's thread.
                    case ThreadOption.UIThread:
                        var context = owner.UiContext();
                        if (context == null)
                            action(payload);
                        else
                            context.Post(_ => action(payload), null);
                        break;
                    default:
                        action(payload);
                        break;
                }
            };
        }
    }

    /// <summary>Event with a payload of type TPayload.</summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        /// <summary>Subscribers are always held strongly, so keepSubscriberReferenceAlive does not change anything.</summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            return InternalSubscribe(new EventSubscription<TPayload>(this, action, filter, threadOption));
        }

        public virtual void Publish(TPayload payload) => InternalPublish(payload);

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (Subscriptions)
            {
                var subscription = Subscriptions.OfType<EventSubscription<TPayload>>().FirstOrDefault(s => s.Action == subscriber);
                if (subscription != null)
                    Subscriptions.Remove(subscription);
            }
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            lock (Subscriptions)
                return Subscriptions.OfType<EventSubscription<TPayload>>().Any(s => s.Action == subscriber);
        }
    }

    /// <summary>Event without payload.</summary>
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);

        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            return InternalSubscribe(new EventSubscription<object>(this, _ => action(), null, threadOption));
        }

        public virtual void Publish() => InternalPublish();
    }
}
