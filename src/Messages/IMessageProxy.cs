namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Stands between the bus and a subscription when a message is delivered.
    /// </summary>
    public interface IMessageProxy
    {
        void Deliver(IMessage message, IMessageSubscription subscription);
    }
}
