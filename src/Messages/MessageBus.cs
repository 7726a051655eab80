/*
 * Keeps the subscriptions in the order they were made and hands each published message, through
 * DefaultMessageProxy, to every subscription whose message type the message is. Publish delivers
 * over a copy of the subscriptions taken when it starts, so a handler may subscribe, unsubscribe
 * or publish while a message is being delivered.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Messages
{
    public class MessageBus : IMessageBus
    {
        private readonly List<IMessageSubscription> _subscriptions = new List<IMessageSubscription>();

        public MessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, IMessage
        {
            if (deliveryAction == null)
                throw new MessengerSubscriptionException(typeof(TMessage), "deliveryAction is null.");

            var token = new MessageSubscriptionToken(this, typeof(TMessage));
            _subscriptions.Add(new MessageSubscription<TMessage>(token, deliveryAction));
            return token;
        }

        public void Unsubscribe(MessageSubscriptionToken token)
        {
            _subscriptions.RemoveAll(each => each.SubscriptionToken == token);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, IMessage
        {
            foreach (var subscription in _subscriptions.ToArray())
            {
                if (subscription.ShouldAttemptDelivery(message))
                    DefaultMessageProxy.Instance.Deliver(message, subscription);
            }
        }

        private class MessageSubscription<TMessage> : IMessageSubscription where TMessage : class, IMessage
        {
            private readonly MessageSubscriptionToken _token;
            private readonly Action<TMessage> _deliveryAction;

            public MessageSubscription(MessageSubscriptionToken token, Action<TMessage> deliveryAction)
            {
                _token = token;
                _deliveryAction = deliveryAction;
            }

            public MessageSubscriptionToken SubscriptionToken
            {
                get { return _token; }
            }

            public bool ShouldAttemptDelivery(IMessage message)
            {
                return message is TMessage;
            }

            public void Deliver(IMessage message)
            {
                _deliveryAction((TMessage)message);
            }
        }
    }
}
