/*
 * Type-keyed publish/subscribe hub: Register stores callbacks by message type and subscriber
 * object, and Send invokes every callback stored for exactly typeof(TMessageType) while holding
 * the one mutex that guards both dictionaries. A message sent while its type has no subscribers is
 * stacked, and Send returns false; the next Register for that type drains the stack and resends
 * each message through Send after releasing the lock.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

    public class MessageQueue : IMessageQueue
    {
        
        /// <summary>
        /// Maps message type to subscriber to callback list; the non-generic IList lets one
        /// dictionary hold List&lt;Action&lt;T&gt;&gt; for many different T.
        /// </summary>
        private IDictionary<Type, IDictionary<object, IList>> subscribers;
        /// <summary>
        /// Holds undelivered messages per type until Register drains them, and that drain sees them
        /// newest first because a Stack enumerates in pop order.
        /// </summary>
        private IDictionary<Type, Stack<object>> pendingMessages;

        private readonly object mutex = new object();

        public MessageQueue()
        {
            subscribers = new Dictionary<Type, IDictionary<object, IList>>();
            pendingMessages = new Dictionary<Type, Stack<object>>();
        }

        public void Register<TMessageType>(object subscriber, Action<TMessageType> callback)
        {
            if (null == subscriber ||
                null == callback)
            {
                return;
            }

            List<TMessageType> messages;

            lock (mutex)
            {
                var type = typeof(TMessageType);

                if (!subscribers.ContainsKey(type))
                {
                    subscribers[type] = new Dictionary<object, IList>();
                }

                var subscriptions = subscribers[type];

                if (!subscriptions.ContainsKey(subscriber))
                {
                    subscriptions[subscriber] = new List<Action<TMessageType>>();
                }

                // Registering the same callback twice for one subscriber keeps both copies, so it
                // runs twice per Send.
                subscriptions[subscriber].Add(callback);
                // Example: Send(A) and then Send(B) with no subscriber stack both messages, so
                // this copies [B, A] and the replay below sends B first.
                messages = DequeuePendingMessages<TMessageType>().ToList();
            }

            foreach (var message in messages)
            {
                Send(message);
            }
        }

        public bool Send<TMessageType>(TMessageType msg)
        {
            lock (mutex)
            {
                var type = typeof(TMessageType);

                // A type whose subscribers were all removed by Unregister still has an empty
                // entry, and that entry counts as no subscribers here.
                if (!subscribers.TryGetValue(type, out var messageSubscriptions) ||
                    !messageSubscriptions.Any())
                {
                    QueuePendingMessage(msg);
                    return false;
                }

                // The lock re-enters on the same thread, so a callback may call Unregister; the
                // ToList snapshot keeps that from breaking this loop.
                foreach (var subscription in messageSubscriptions.ToList())
                {
                    foreach (Action<TMessageType> callback in subscription.Value)
                    {
                        callback(msg);
                    }
                }
            }

            return true;
        }

        public void Unregister<TMessageType>(object subscriber)
        {
            if (null == subscriber)
            {
                return;
            }

            lock (mutex)
            {
                var type = typeof(TMessageType);

                if (!subscribers.TryGetValue(type, out var messageSubscriptions))
                {
                    return;
                }

                // Drops all of this subscriber's callbacks for the type, but the type's entry
                // stays in place, possibly empty.
                if (messageSubscriptions.ContainsKey(subscriber))
                {
                    messageSubscriptions.Remove(subscriber);
                }
            }
        }

        public void Unregister(object subscriber)
        {
            if (null == subscriber)
            {
                return;
            }

            lock (mutex)
            {
                foreach (var messageSubscriptions in subscribers)
                {
                    if (messageSubscriptions.Value.ContainsKey(subscriber))
                    {
                        messageSubscriptions.Value.Remove(subscriber);
                    }
                }
            }
        }

        /// <summary>
        /// Callers must hold mutex; removing the map entry leaves the stack itself intact, so the
        /// lazy cast stays valid.
        /// </summary>
        private IEnumerable<TMessageType> DequeuePendingMessages<TMessageType>()
        {
            var type = typeof(TMessageType);

            if (!pendingMessages.TryGetValue(type, out var messages))
            {
                return Enumerable.Empty<TMessageType>();
            }

            var results = messages.Select(msg => (TMessageType)msg);
            pendingMessages.Remove(type);

            return results;
        }

        private void QueuePendingMessage<TMessageType>(TMessageType msg)
        {
            var type = typeof(TMessageType);

            if (!pendingMessages.ContainsKey(type))
            {
                pendingMessages[type] = new Stack<object>();
            }

            pendingMessages[type].Push(msg);
        }
    }
}
