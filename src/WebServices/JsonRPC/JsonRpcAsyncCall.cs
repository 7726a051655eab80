/*
 * A call type that sends a JSON-RPC request body and turns the JSON-RPC reply into either a result
 * event or an error event.
 */
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.WebServices.JsonRPC
{
	public class JsonRpcAsyncCall<T> : AsyncCall<T> 
	{
		string Method;
		
		public JsonRpcAsyncCall(BaseService service, string url, string method) : base(service, url)
		{
			ContentType = "application/json; charset=utf-8";
			Method = method;
		}
		
		public override void HandleResult(string resultText)
		{
			Logger.Log ("[Json]HandleResult: " + resultText, LogLevel.Log);
			var jsonRpcResponse = RemoteServices.Converter.DeserializeObject<JsonRpcResponse<T>>(resultText);

			// A non-null error object takes precedence; only without one is the result delivered,
			// even when the result is null.
			if (jsonRpcResponse.error != null)
			{
				this.FireError(JsonRpcErrorToWebError(jsonRpcResponse.error));
			}
			else
			{
				this.FireResult(jsonRpcResponse.result);
			}
		}
		
		protected WebError JsonRpcErrorToWebError(JsonRpcError jsonRpcError)
		{
			return new WebError { message = jsonRpcError.message, data = jsonRpcError.data, code = jsonRpcError.code };
		}

		public override void PrepareMessage(WebMessage message, params object[] parameters)
		{
			message.contentType = ContentType;

			message.url = this.Service.BuildUrl(Url);
			// The message's request id becomes the JSON-RPC id, which ties the body to the message
			// it was created for.
			message.originalParameters = parameters;
			message.currentPostData = buildPostData(message.requestId, parameters);
			message.BuildPostData();
			// The method name also travels in a header, next to the copy in the body.
			message.headers["X-JSON-RPC"] = Method;
		}
		
		private WebMessagePostData buildPostData(int requestId, params object[] parameters)
		{
			WebMessagePostData call = new WebMessagePostData();

			call.method = this.Method;
			call.id = requestId;
			call.@params = parameters;

			return call;
		}
	}
}
