/*
 * Generic message templates that carry arbitrary content. The cancellable variant also carries a
 * required callback that receivers can invoke to cancel.
 */
using System;

namespace GalsaNia.Core.Messages
{
    public class GenericMessage<TContent> : MessageBase
    {
        public TContent Content { get; protected set; }

        public GenericMessage(object sender, TContent content)
            : base(sender)
        {
            Content = content;
        }
    }
    public class CancellableGenericMessage<TContent> : MessageBase
    {
        public Action Cancel { get; protected set; }
        public TContent Content { get; protected set; }
        public CancellableGenericMessage(object sender, TContent content, Action cancelAction)
            : base(sender)
        {
            // A null callback is rejected, so Cancel is never null once the message exists.
            if (cancelAction == null) throw new ArgumentNullException("cancelAction");
            Content = content;
            Cancel = cancelAction;
        }
    }
}
