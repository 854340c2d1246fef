// Stand-in for Prism's PubSubEvent (Prism.Core is not served here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    /// <summary>
    /// Holds its subscribers weakly, so a subscriber that nothing else keeps alive can be
    /// finalized; publishing calls the live ones on the publisher's thread and drops dead ones.
    /// </summary>
    public class PubSubEvent<TPayload>
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(action));
            }
        }

        /// <summary>
        /// Removes the subscription of that target and method; no error when there is none.
        /// </summary>
        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Method == action.Method && s.Target == action.Target);
            }
        }

        public void Publish(TPayload payload)
        {
            var live = new List<Action<TPayload>>();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.IsDead);
                _subscriptions.ForEach(s => live.Add(s.CreateAction()));
            }
            live.ForEach(a => a?.Invoke(payload));
        }

        private class Subscription
        {
            private readonly WeakReference _target;

            internal Subscription(Action<TPayload> action)
            {
                Method = action.Method;
                _target = action.Target == null ? null : new WeakReference(action.Target);
            }

            internal MethodInfo Method { get; }
            internal object Target => _target?.Target;
            internal bool IsDead => _target != null && !_target.IsAlive;

            /// <summary>
            /// Null when the target has been collected since the last check.
            /// </summary>
            internal Action<TPayload> CreateAction()
            {
                if (_target == null)
                {
                    return (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), Method);
                }
                var target = _target.Target;
                return target == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, Method);
            }
        }
    }
}
