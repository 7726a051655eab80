/*
 * Posts each message's postData to its url with its content type and headers, without blocking
 * the caller. When the answer comes the message gets the body as result and status Success, or a
 * WebExceptionStatus and the error text, and waits in a queue until Receive hands it, on the
 * caller's thread, to WebMessageManager.Update.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace GalsaNia.Core.WebServices
{
	public class HttpWebMessageQueue : IWebMessageQueue
	{
		private readonly ConcurrentQueue<WebMessage> _finished = new ConcurrentQueue<WebMessage>();
		private HttpClient _client;

		public void Init()
		{
			_client = new HttpClient();
		}

		public bool HasNewMessages()
		{
			return !_finished.IsEmpty;
		}

		public WebMessage Receive()
		{
			WebMessage message;
			return _finished.TryDequeue(out message) ? message : null;
		}

		public void Send(WebMessage message)
		{
			var request = new HttpRequestMessage(HttpMethod.Post, message.url);
			request.Content = new StringContent(message.postData ?? "");
			if (message.contentType != null)
				request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(message.contentType);
			foreach (var header in message.headers)
				request.Headers.TryAddWithoutValidation(header.Key, header.Value);
			Task.Run(() => Post(message, request));
		}

		private async Task Post(WebMessage message, HttpRequestMessage request)
		{
			try
			{
				using (var response = await _client.SendAsync(request))
				{
					var body = await response.Content.ReadAsStringAsync();
					if (response.IsSuccessStatusCode)
					{
						message.result = body;
						message.status = WebExceptionStatus.Success;
					}
					else
					{
						message.error = (int)response.StatusCode + " " + response.ReasonPhrase + ": " + body;
						message.status = WebExceptionStatus.ProtocolError;
					}
				}
			}
			catch (TaskCanceledException e)
			{
				message.error = e.Message;
				message.status = WebExceptionStatus.Timeout;
			}
			catch (HttpRequestException e)
			{
				message.error = e.Message;
				message.status = e.HttpRequestError == HttpRequestError.ConnectionError
					? WebExceptionStatus.ConnectFailure
					: WebExceptionStatus.UnknownError;
			}
			_finished.Enqueue(message);
		}
	}
}
