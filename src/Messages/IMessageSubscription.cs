namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// One subscriber's interest in a message type, as the bus holds it.
    /// </summary>
    public interface IMessageSubscription
    {
        /// <summary>
        /// The token the bus handed out for this subscription.
        /// </summary>
        MessageSubscriptionToken SubscriptionToken { get; }

        /// <summary>
        /// Whether the message is of the subscribed type.
        /// </summary>
        bool ShouldAttemptDelivery(IMessage message);

        void Deliver(IMessage message);
    }
}
