// Stand-in for Caliburn.Micro 3.x (not served here): the event aggregator and its UI-thread publish
// extensions. No WPF type: the UI thread is reached through Execute, which App sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IEventAggregator
    {
        void Subscribe(object subscriber);
        void Unsubscribe(object subscriber);
        void Publish(object message, Action<Action> marshal);
    }

    /// <summary>
    /// Holds its subscribers by weak reference, so one that is never unsubscribed can still be
    /// collected. A message goes to every live subscriber, once for each IHandle&lt;T&gt; it
    /// implements whose T the message's type is assignable to.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<WeakReference> _subscribers = new List<WeakReference>();

        /// <summary>A subscriber already subscribed is not added again.</summary>
        public void Subscribe(object subscriber)
        {
            lock (_subscribers)
            {
                if (_subscribers.Any(x => x.Target == subscriber)) return;
                _subscribers.Add(new WeakReference(subscriber));
            }
        }

        public void Unsubscribe(object subscriber)
        {
            lock (_subscribers)
                _subscribers.RemoveAll(x => x.Target == subscriber);
        }

        /// <summary>
        /// A null message is ignored. Delivery runs inside marshal, which picks the thread; the
        /// subscribers are those alive when it runs.
        /// </summary>
        public void Publish(object message, Action<Action> marshal)
        {
            if (message == null) return;
            marshal(() =>
            {
                List<object> targets;
                lock (_subscribers)
                {
                    _subscribers.RemoveAll(x => !x.IsAlive);
                    targets = _subscribers.Select(x => x.Target).Where(x => x != null).ToList();
                }

                Type messageType = message.GetType();
                foreach (object target in targets)
                    foreach (Type handler in target.GetType().GetInterfaces())
                        if (handler.IsGenericType && handler.GetGenericTypeDefinition() == typeof(IHandle<>)
                            && handler.GetGenericArguments()[0].IsAssignableFrom(messageType))
                            handler.GetMethod("Handle").Invoke(target, new[] { message });
            });
        }
    }

    public static class EventAggregatorExtensions
    {
        /// <summary>Queues the delivery on the UI thread and returns at once.</summary>
        public static void BeginPublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.BeginOnUIThread);
        }

        /// <summary>Delivers on the UI thread and returns when every handler has run.</summary>
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }
    }
}
