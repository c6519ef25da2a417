// Replacement of Prism 4.1 (Microsoft.Practices.Prism.Events), which is not served: only the members this
// program calls. Events are found by type, one instance each; subscriptions hold their subscriber weakly and
// are delivered synchronously on the publisher's thread (Prism's defaults).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Practices.Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public sealed class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private sealed class Subscription
        {
            public WeakReference Target;
            public MethodInfo Method;
            public SubscriptionToken Token = new SubscriptionToken();

            /// <summary>The handler, or null once its subscriber was collected.</summary>
            public Action<TPayload> GetAction()
            {
                if (Method.IsStatic)
                {
                    return (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), Method);
                }
                object target = Target.Target;
                return target == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, Method);
            }

            public bool Matches(Action<TPayload> action)
            {
                return Method == action.Method && Target.Target == action.Target;
            }
        }

        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            var subscription = new Subscription { Target = new WeakReference(action.Target), Method = action.Method };
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (subscriptions)
            {
                // Every subscription with the same method and target is removed, so a handler
                // subscribed twice is gone after one call; Prism's own Unsubscribe removes only
                // the first matching subscription.
                subscriptions.RemoveAll(s => s.Matches(action));
            }
        }

        public void Publish(TPayload payload)
        {
            var actions = new List<Action<TPayload>>();
            lock (subscriptions)
            {
                for (int i = subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<TPayload> action = subscriptions[i].GetAction();
                    if (action == null)
                    {
                        subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        actions.Insert(0, action);
                    }
                }
            }
            foreach (Action<TPayload> action in actions)
            {
                action(payload);
            }
        }
    }
}
