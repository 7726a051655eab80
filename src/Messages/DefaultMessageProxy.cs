/*
 * Singleton proxy that hands each message straight to the subscription's own Deliver, on the
 * calling thread, with nothing added in between.
 */
namespace GalsaNia.Core.Messages
{
    public sealed class DefaultMessageProxy : IMessageProxy
    {
        /// <summary>
        /// Created once by the static initializer; the private constructor prevents any other
        /// instance.
        /// </summary>
        private static readonly DefaultMessageProxy _Instance = new DefaultMessageProxy();
        public static DefaultMessageProxy Instance
        {
            get
            {
                return _Instance;
            }
        }
        private DefaultMessageProxy()
        {
        }

        public void Deliver(IMessage message, IMessageSubscription subscription)
        {
            subscription.Deliver(message);
        }
    }
}
