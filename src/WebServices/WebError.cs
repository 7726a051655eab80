/*
 * Error record given to OnError handlers: a message, a numeric code and extra data.
 */
namespace GalsaNia.Core.WebServices
{
	public class WebError
	{
		public string message;
		public int code;
		public object[] data;
	}
}
