/*
 * ServiceLocator.Instance can be set once only, so the whole test run shares this container. Its
 * message bus counts the live subscriptions, so a test can see a subscriber stop listening.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalsaNia.Core.Tests
{
    internal static class TestServices
    {
        /// <summary>
        /// Initialized before Bus is first read; Create registers the bus and installs the
        /// container, so reading Bus is what sets up ServiceLocator.Instance.
        /// </summary>
        private static readonly CountingBus _bus = Create();

        public static CountingBus Bus
        {
            get { return _bus; }
        }

        private static CountingBus Create()
        {
            var services = new ServiceManager();
            var bus = new CountingBus();
            // A null key makes this the default IMessageBus.
            services.RegisterInstance<IMessageBus>(null, bus);
            ServiceLocator.Instance = services;
            return bus;
        }
    }

    internal class CountingBus : IMessageBus
    {
        private readonly MessageBus _inner = new MessageBus();
        /// <summary>
        /// Maps each token handed to a caller to the inner bus's token so Unsubscribe can pass the
        /// right one on; its count is the live-subscription figure.
        /// </summary>
        private readonly Dictionary<MessageSubscriptionToken, MessageSubscriptionToken> _innerTokens = new Dictionary<MessageSubscriptionToken, MessageSubscriptionToken>();

        public int LiveSubscriptions
        {
            get { return _innerTokens.Count; }
        }

        public MessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, IMessage
        {
            // A new token per subscription serves as the dictionary key.
            var token = new MessageSubscriptionToken(this, typeof(TMessage));
            _innerTokens[token] = _inner.Subscribe(deliveryAction);
            return token;
        }

        public void Unsubscribe(MessageSubscriptionToken token)
        {
            // An unknown token makes the indexer throw KeyNotFoundException before anything is
            // removed.
            _inner.Unsubscribe(_innerTokens[token]);
            _innerTokens.Remove(token);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, IMessage
        {
            _inner.Publish(message);
        }
    }
}
