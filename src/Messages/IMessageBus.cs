using System;

namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Delivers published messages to the subscribers of their type.
    /// </summary>
    public interface IMessageBus
    {
        MessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, IMessage;

        void Unsubscribe(MessageSubscriptionToken token);

        void Publish<TMessage>(TMessage message) where TMessage : class, IMessage;
    }
}
