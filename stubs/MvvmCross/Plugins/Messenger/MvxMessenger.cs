// A small stand-in for MvvmCross written for this project: the messenger plugin.
// Messages are delivered inline, on the publishing thread, to the subscribers of the exact message type.

using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Messenger
{
    /// <summary>Base of all messages. The sender may be null.</summary>
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; private set; }
    }

    /// <summary>Accepted for compatibility; this stand-in always keeps subscriptions strongly, until unsubscribed.</summary>
    public enum MvxReference
    {
        Weak,
        Strong
    }

    /// <summary>Identifies a subscription; disposing it unsubscribes.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _unsubscribe;

        public MvxSubscriptionToken(Guid id, Action unsubscribe)
        {
            Id = id;
            _unsubscribe = unsubscribe;
        }

        public Guid Id { get; private set; }

        public void Dispose()
        {
            var unsubscribe = _unsubscribe;
            _unsubscribe = null;
            if (unsubscribe != null)
            {
                unsubscribe();
            }
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, string tag)
            where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, string tag)
            where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken)
            where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message)
            where TMessage : MvxMessage;

        bool HasSubscriptionsFor<TMessage>()
            where TMessage : MvxMessage;
    }

    /// <summary>
    /// Keeps subscriptions until they are unsubscribed or their token is disposed. SubscribeOnMainThread
    /// delivers on the SynchronizationContext current when subscribing (the UI thread's), inline when
    /// published there, else posted to it; without one it is the same as Subscribe. Publish delivers to
    /// a snapshot of the subscribers, so a handler may unsubscribe while being delivered to.
    /// </summary>
    public class MvxMessenger : IMvxMessenger
    {
        private readonly object _gate = new object();
        private readonly Dictionary<Type, Dictionary<Guid, Action<object>>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Action<object>>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }

            var id = Guid.NewGuid();
            lock (_gate)
            {
                Dictionary<Guid, Action<object>> subscribers;
                if (!_subscriptions.TryGetValue(typeof(TMessage), out subscribers))
                {
                    subscribers = new Dictionary<Guid, Action<object>>();
                    _subscriptions[typeof(TMessage)] = subscribers;
                }
                // The tag is dropped here, unlike MvvmCross, which keeps it with each subscription
                // so its messenger can count and list subscriptions by tag.
                subscribers[id] = message => deliveryAction((TMessage)message);
            }
            // Adding a subscriber publishes nothing in this stub, unlike MvvmCross, which sends an
            // MvxSubscriberChangeMessage when a message type's subscriber count changes.
            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id));
        }

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, string tag)
            where TMessage : MvxMessage
        {
            return Subscribe(deliveryAction, MvxReference.Weak, tag);
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
        {
            var ui = System.Threading.SynchronizationContext.Current;
            if (ui == null || deliveryAction == null)
            {
                return Subscribe(deliveryAction, reference, tag);
            }
            return Subscribe<TMessage>(message =>
            {
                if (System.Threading.SynchronizationContext.Current == ui)
                {
                    deliveryAction(message);
                }
                else
                {
                    ui.Post(_ => deliveryAction(message), null);
                }
            }, reference, tag);
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, string tag)
            where TMessage : MvxMessage
        {
            return SubscribeOnMainThread(deliveryAction, MvxReference.Weak, tag);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken)
            where TMessage : MvxMessage
        {
            if (subscriptionToken != null)
            {
                Remove(typeof(TMessage), subscriptionToken.Id);
            }
        }

        public void Publish<TMessage>(TMessage message)
            where TMessage : MvxMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            List<Action<object>> deliveries;
            lock (_gate)
            {
                Dictionary<Guid, Action<object>> subscribers;
                if (!_subscriptions.TryGetValue(typeof(TMessage), out subscribers))
                {
                    return;
                }
                deliveries = subscribers.Values.ToList();
            }

            foreach (var deliver in deliveries)
            {
                deliver(message);
            }
        }

        public bool HasSubscriptionsFor<TMessage>()
            where TMessage : MvxMessage
        {
            lock (_gate)
            {
                Dictionary<Guid, Action<object>> subscribers;
                return _subscriptions.TryGetValue(typeof(TMessage), out subscribers) && subscribers.Count > 0;
            }
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_gate)
            {
                Dictionary<Guid, Action<object>> subscribers;
                if (_subscriptions.TryGetValue(messageType, out subscribers))
                {
                    // Removing a subscriber likewise sends no MvxSubscriberChangeMessage here,
                    // unlike MvvmCross.
                    subscribers.Remove(id);
                }
            }
        }
    }

    /// <summary>Registers an MvxMessenger as IMvxMessenger, unless the current container already has one.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxMessenger>())
            {
                Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessenger());
            }
        }
    }
}
