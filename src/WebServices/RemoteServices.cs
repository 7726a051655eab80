/*
 * Creates and queues web messages on a WebMessageManager over the queue given to it, and runs the
 * manager's Update on every TimedUpdate, so an ApplicationUpdater drives the replies. Its static
 * Converter turns message bodies into JSON text and back.
 */
using GalsaNia.Core.Application;

namespace GalsaNia.Core.WebServices
{
	public class RemoteServices : IUpdatable
	{
		public static readonly JsonTextConverter Converter = new JsonTextConverter();

		private readonly WebMessageManager _messageManager;

		public RemoteServices(IWebMessageQueue queue)
		{
			_messageManager = new WebMessageManager(queue);
		}

		public WebMessage CreateMessage()
		{
			return WebMessage.CreateMessage();
		}

		public void QueueMessage(IAsyncCall call, WebMessage message)
		{
			_messageManager.QueueMessage(call, message);
		}

		public bool TimedUpdate(float dtime)
		{
			_messageManager.Update();
			return true;
		}
	}
}
