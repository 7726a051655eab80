using System;
namespace GalsaNia.Core.Messages
{
    /// <summary>
    /// Message base implementation for IMessage
    /// </summary>
    public abstract class MessageBase : IMessage
    {
        /// <summary>
        /// Reference to the IMessage sender object.
        /// </summary>
        private WeakReference _Sender;
        public object Sender { get { return _Sender == null ? null : _Sender.Target; } }
        public MessageBase(object sender)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");
            _Sender = new WeakReference(sender);
        }
    }
}
