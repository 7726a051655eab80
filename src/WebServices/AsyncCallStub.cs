/*
 * Holds result and error events that fire only when FireResult or FireError is called from
 * outside; the constructor ignores its arguments and nothing here sends a request.
 */
using System;

namespace GalsaNia.Core.WebServices
{
	public class AsyncCallStub<T>
	{
		public event Action<T> onComplete;

		public event Action<WebError> onError;

		public AsyncCallStub (string method, string url)
		{
		}

		public void FireError(WebError error)
		{
			var error_handler = this.onError;
			if (error_handler != null) {
				error_handler (error);
			}
		}
		
		public void FireResult(T result)
		{
			Action<T> result_handler = this.onComplete;
			if (result_handler != null)
			{
				// Here we are sending result only to listeners who is with us (Were subscribed specific
				// to this call - i.e, onComplete listeners of this instance).
				result_handler(result);
			}
		}
	}
}
