/*
 * A process-wide registry of callbacks keyed by message. Notifying calls, in order, each callback
 * registered for that message on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flow.Core.Mediator
{
    public enum Messages { WdmNotification }

    /// <summary>
    /// Hands messages on to the callbacks registered for them.
    /// </summary>
    public class AudioMediator
    {
        private readonly Dictionary<Messages, List<Action<object>>> colleagues = new Dictionary<Messages, List<Action<object>>>();

        public static AudioMediator Instance { get; } = new AudioMediator();

        public void Register(Messages message, Action<object> callback)
        {
            lock (colleagues)
            {
                // The same callback may be added more than once, and it is then called once per
                // registration.
                if (!colleagues.ContainsKey(message))
                {
                    colleagues[message] = new List<Action<object>>();
                }
                colleagues[message].Add(callback);
            }
        }

        public void NotifyColleagues(Messages message, object args)
        {
            List<Action<object>> callbacks;
            lock (colleagues)
            {
                // The list is copied under the lock and the callbacks run outside it, so a
                // callback can Register without deadlock. Registrations made during a notification
                // apply only to later ones.
                callbacks = colleagues.ContainsKey(message) ? colleagues[message].ToList() : new List<Action<object>>();
            }
            foreach (Action<object> callback in callbacks)
            {
                // An exception from one callback stops the remaining callbacks and reaches the
                // notifier.
                callback(args);
            }
        }
    }
}
