/*
 * Tracks calls in flight by request id and passes replies from the message queue back to them.
 * QueueMessage records the call and sends the message. Each Update takes at most one received
 * message, so it must be called repeatedly. It either resends a failed message once or hands the
 * result or error text to its call. WebMessage objects come only from CreateMessage, which numbers
 * them in order.
 */
using System.Collections.Generic;
using System.Net;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.WebServices
{


	public class WebMessageManager
	{
		private IWebMessageQueue messageQueue;
		private Dictionary<int, IAsyncCall> calls = new Dictionary<int, IAsyncCall> ();

		public WebMessageManager (IWebMessageQueue queue)
		{
			messageQueue = queue;
			messageQueue.Init ();
		}

		public void Update ()
		{
			//Look for Messages and call Callbacks (if any)
			if (messageQueue.HasNewMessages()) {
				WebMessage message = messageQueue.Receive();
				// The received id must still be registered here; the dictionary indexer throws
				// otherwise.
				IAsyncCall call = calls [message.requestId];
				calls.Remove (message.requestId);

				// A non-success status is a transport failure. QueueMessage starts tries at 1, so
				// the first failure raises it to 2 and resends, and a second failure reaches
				// HandleError.
				if (message.status != WebExceptionStatus.Success) {
					//Retry once...
					if (message.tries < 2)
					{
						Logger.Log("[Resend:b]Retry remote call due to error " + message.error, LogLevel.Warning);
						message.tries++;
						calls [message.requestId] = call; //Re-add.
                        UpdateMessageToResend(message);
						messageQueue.Send (message);
					} else
					{
						call.HandleError (message.error);
					}
				} else
				{
					call.HandleResult (message.result);
				}
			}
		}

		public void QueueMessage (IAsyncCall call, WebMessage message)
		{
			message.status = WebExceptionStatus.Success;
			message.tries = 1;
			calls [message.requestId] = call;
			messageQueue.Send (message);
		}

        private void UpdateMessageToResend(WebMessage message)
        {
            if (message.postData != null)
            {
                // Rewrites each "msg_" id as "r_msg_" so the repeated request carries a retry id;
                // a body without the prefix is sent unchanged.
                message.postData = message.postData.Replace(MultiAsyncCall.BASIC_MESSAGE_ID_PREFIX, MultiAsyncCall.RETRY_MESSAGE_ID_PREFIX);
            }
            else Logger.Log("[Resend:b]Need to resend message but cannot add retry message id ...", LogLevel.Warning);
        }
	}

    public class WebMessagePostData
    {
        public string source;
        public string method;
        public object[] @params;
        public int id;
    }

	public class WebMessage
	{
		private WebMessage ()
		{
		}

		private static int _requstId = 0;

		public object[] originalParameters;
		public WebMessagePostData currentPostData;

		public string postData = null;
		public string url = null;
		public string result = null;
		public string error = null;
		public int requestId = 0;

		public static WebMessage CreateMessage ()
		{
			// Pre-increment on a static counter gives ids 1, 2, 3 across the process.
			return new WebMessage{requestId = ++_requstId};
		}
		
		public void BuildPostData()
		{
			this.postData = RemoteServices.Converter.SerializeObject(this.currentPostData);
		}
		
		public override string ToString()
		{
			return string.Format("Url: {0}", this.url);
		}
		
		public WebExceptionStatus status;
		public int tries = 0;
		public string contentType;
		public IDictionary<string,string> headers = new Dictionary<string,string>();
	}
}
