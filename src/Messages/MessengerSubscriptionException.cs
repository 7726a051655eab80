/*
 * Exception raised when a subscription for a message type cannot be added; its text combines the
 * type and a reason, and it can wrap an inner exception.
 */
using System;

namespace GalsaNia.Core.Messages
{
    public class MessengerSubscriptionException : Exception
    {
        /// <summary>
        /// {0} takes the Type's string form and {1} the reason text.
        /// </summary>
        private const string ERROR_TEXT = "Unable to add subscription for {0} : {1}";
        public MessengerSubscriptionException(Type messageType, string reason)
            : base(string.Format(ERROR_TEXT, messageType, reason))
        {
        }

        public MessengerSubscriptionException(Type messageType, string reason, Exception innerException)
            : base(string.Format(ERROR_TEXT, messageType, reason), innerException)
        {
        }
    }
}
