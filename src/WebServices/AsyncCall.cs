/*
 * Base for one kind of remote call: subclasses build the request body and parse the reply, and
 * this class hands the outcome to subscribers. Call subscribes one-shot result and error handlers,
 * asks the service's RemoteServices for a new message, lets the subclass fill it, then queues it.
 * The reply text later comes back through HandleResult or HandleError, and the subclass turns it
 * into FireResult or FireError.
 */
using System;
using GalsaNia.Core.WebServices.JsonRPC;

namespace GalsaNia.Core.WebServices
{
	public abstract class AsyncCall<T> : IAsyncCall
	{
		public readonly BaseService Service;
		public readonly string Url;

		private Action<T> OnCompleteInvoker;

		public event Action<T> OnComplete
		{
			add { OnCompleteInvoker += value; }
			remove { OnCompleteInvoker -= value; }
		}

		private Action<WebError> OnErrorInvoker;

		public event Action<WebError> OnError
		{
			add { OnErrorInvoker += value; }
			remove { OnErrorInvoker -= value; }
		}
		
		private string _contentType;
		
		public string ContentType
		{
			get { return _contentType; }
			protected set { _contentType = value; }
		}
		
		public AsyncCall(BaseService service, string url)
		{
			// Form encoding is the default; a subclass with another body format replaces it
			// through the protected setter.
			ContentType = "application/x-www-form-urlencoded; charset=utf-8";
			Url = url;
			this.Service = service;
		}
		
		public void HandleError(string errorText)
		{
			this.FireError(new WebError{message = errorText});
		}

		protected virtual void FireError(WebError error)
		{
			var error_handler = this.OnErrorInvoker;
			if (error_handler != null) {
				error_handler (error);
			}
		}
		
		protected void FireResult(T result)
		{
			Action<T> result_handler = this.OnCompleteInvoker;
			if (result_handler != null)
			{
				// Here we are sending result only to listeners who is with us (Were subscribed specific
				// to this call - i.e, complete listeners of this instance).
				result_handler(result);
			}
		}
		
		public abstract void PrepareMessage(WebMessage message, params object[] parameters);
		public abstract void HandleResult(string resultText);

		public void Call(Action<T> callback, Action<WebError> errorCallback = null, params object[] @params)
		{			
			// Declared before they are assigned so that each lambda can unsubscribe both itself
			// and its partner.
			Action<T> internalCallback = null;
			Action<WebError> internalErrorCallback = null;

			internalCallback = response =>
			{
				try
				{
					if (callback != null) callback(response);
				}
				finally
				{
					// Both handlers are removed in finally, whichever one fires, so each runs at
					// most once and is removed even when the user callback throws.
					this.OnComplete -= internalCallback;				
					this.OnError -= internalErrorCallback;
				}
			};
			this.OnComplete += internalCallback;

			internalErrorCallback = error =>
			{
				try
				{
					if (errorCallback != null) errorCallback(error);
				}
				finally
				{					
					this.OnComplete -= internalCallback;					
					this.OnError -= internalErrorCallback;
				}
			};
			this.OnError += internalErrorCallback;							
			
			WebMessage message = Service.RemoteServices.CreateMessage();
			PrepareMessage(message, @params);									
            Service.RemoteServices.QueueMessage(this, message);
		}
	}
}
