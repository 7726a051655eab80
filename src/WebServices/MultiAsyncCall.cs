/*
 * Batches several queued calls into one request whose body is a JSON array of their individual
 * bodies, then splits the reply array back onto the calls by position. Calls are added with
 * AddCall before PrepareMessage builds the combined message. The call id counter is static, so
 * every batch shares it.
 */
using System.Collections.Generic;
using GalsaNia.Core.Utils;

namespace GalsaNia.Core.WebServices
{
	public class MultiAsyncCall : IAsyncCall
	{
        public const string BASIC_MESSAGE_ID_PREFIX = "msg_";
        public const string RETRY_MESSAGE_ID_PREFIX = "r_msg_";

        private static uint _lastCallId = 0;

		private readonly IList<Entry> _calls;
		private readonly string _url;

		public MultiAsyncCall(string url)
		{
			_calls = new List<Entry>();
			_url = url;
		}

		public void AddCall(IAsyncCall call, WebMessage message)
		{
			_calls.Add(new Entry
			           {
				           Call = call,
				           Message = message
			           });
		}

		public void HandleResult(string resultText)
		{
			try
			{
				// Reply item i goes to the call added i-th, so replies must come back in the order
				// the calls were added.
				var entries = RemoteServices.Converter.DeserializeObject<string[]>(resultText);
				for (int i = 0; i < entries.Length; i++)
				{                    
					_calls[i].Call.HandleResult(entries[i]);
				}
			}
			catch (System.Exception exc)
			{
				// Null references are rethrown without the log line; any other failure is logged
				// with the raw reply text and stack trace, then rethrown.
				if (exc is System.NullReferenceException)
					throw;
                Logger.Log(exc.GetType().Name + ": " + exc.Message + "\r\nText: " + resultText + "\r\n" + exc.StackTrace, LogLevel.Error);
				throw;
			}
		}

		public void HandleError(string errorText)
		{
		}

		public void PrepareMessage(WebMessage message)
		{
            message.contentType = "application/x-www-form-urlencoded; charset=utf-8";
            message.url = _url;

            // A single call gets a new "msg_" id added in front of its original parameters and its
            // body rebuilt, so a retry can rewrite that prefix. This needs the inner message to
            // carry originalParameters and currentPostData. Both messages then share one post-data
            // object, so the inner message's params change as well.
            if (_calls.Count == 1)
            {
                uint callId = GetNextCallId();
                message.originalParameters = _calls[0].Message.originalParameters;
                message.currentPostData = _calls[0].Message.currentPostData;

                message.currentPostData.@params = new object[message.originalParameters.Length + 1];
                message.currentPostData.@params[0] = BASIC_MESSAGE_ID_PREFIX + callId;
                System.Array.Copy(message.originalParameters, 0, message.currentPostData.@params, 1, message.originalParameters.Length);

                message.BuildPostData();
                message.postData = RemoteServices.Converter.SerializeObject(new string[] { message.postData });
            }
            else
            {
                // With several calls the bodies are only wrapped, and no id prefix is added that a
                // retry could rewrite.
                int i = 0;
                string[] callsPostData = new string[_calls.Count];

                foreach (var callEntry in _calls)
                {
                    Logger.Log("[RPC:b]" + callEntry.Message.postData, LogLevel.Log);
					callsPostData[i] = callEntry.Message.postData;
                    i++;
                }
                message.postData = RemoteServices.Converter.SerializeObject(callsPostData);
                Logger.Log("[Resend:b]Resend logic cannot be used for this message because it contains multiple calls: " + message.postData, LogLevel.Warning);
            }

		}

        private static uint GetNextCallId()
        {
            // The first call seeds the counter from a random value, and reseeding at uint.MaxValue
            // keeps the increment from wrapping to zero. Example: a seed of 500 returns 501, then
            // 502.
            if (_lastCallId == 0)
            {
                _lastCallId = (uint)new System.Random().Next(1, 2147473647);
            }

            if (_lastCallId == uint.MaxValue) _lastCallId = (uint)new System.Random().Next(1, 2147473647);

            _lastCallId++;

            return _lastCallId;
        }

		private class Entry
		{
			public IAsyncCall Call;
			public WebMessage Message;
		}
	}
}
