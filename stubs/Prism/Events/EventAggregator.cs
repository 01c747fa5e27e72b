// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: events that view
// models publish and subscribe to without knowing each other.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>The subscriber runs on the thread that publishes.</summary>
        PublisherThread,
        /// <summary>The subscriber runs on the thread that created the aggregator (the UI thread).</summary>
        UIThread,
        /// <summary>The subscriber runs on a pool thread.</summary>
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// One instance of each event type. UIThread subscribers are posted to the synchronization
    /// context of the thread that created the aggregator; where it has none, they run at once.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { UIContext = uiContext };
                    events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        internal SynchronizationContext UIContext { get; set; }
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<KeyValuePair<Action<TPayload>, ThreadOption>> subscribers = new List<KeyValuePair<Action<TPayload>, ThreadOption>>();

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            lock (subscribers)
                subscribers.Add(new KeyValuePair<Action<TPayload>, ThreadOption>(action, threadOption));
        }

        public void Publish(TPayload payload)
        {
            KeyValuePair<Action<TPayload>, ThreadOption>[] current;
            lock (subscribers)
                current = subscribers.ToArray();
            foreach (var subscriber in current)
            {
                Action<TPayload> action = subscriber.Key;
                if (subscriber.Value == ThreadOption.BackgroundThread)
                    ThreadPool.QueueUserWorkItem(state => action(payload));
                else if (subscriber.Value == ThreadOption.UIThread && UIContext != null)
                    UIContext.Post(state => action(payload), null);
                else
                    action(payload);
            }
        }
    }
}
