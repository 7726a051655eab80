namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// A message that can be published on an IMessageBus.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// The object that sent the message.
        /// </summary>
        object Sender { get; }
    }
}
