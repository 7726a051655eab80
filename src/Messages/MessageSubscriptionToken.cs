/*
 * Token tying a subscription to its bus and message type; disposing it asks the bus to unsubscribe
 * it. The bus is held through a WeakReference, so the token does not keep the bus alive, and
 * disposing after the bus has been collected does nothing.
 */
using System;

namespace GalsaNia.Core.Messages
{
    public sealed class MessageSubscriptionToken : IDisposable
    {
        private WeakReference _bus;
        private Type _messageType;

        public Type MessageType
        {
            get
            {
                return _messageType;
            }
        }

        public MessageSubscriptionToken(IMessageBus bus, Type messageType)
        {
            if (bus == null) throw new ArgumentNullException("bus");
            // IsAssignableFrom returns false for null, so a null type also ends up in this
            // exception.
            if (!typeof(IMessage).IsAssignableFrom(messageType)) throw new ArgumentOutOfRangeException("messageType");
            this._bus = new WeakReference(bus);
            this._messageType = messageType;
        }

        public void Dispose()
        {
            if (this._bus.IsAlive)
            {
                // The target can still be collected between the IsAlive check and this read, so
                // the cast result is checked for null.
                IMessageBus messageBus = this._bus.Target as IMessageBus;
                if (messageBus != null)
                {
                    messageBus.Unsubscribe(this);
                }
            }
            GC.SuppressFinalize(this);
        }
    }
}
