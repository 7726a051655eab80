namespace GalsaNia.Core.WebServices.JsonRPC
{
	/// <summary>
	/// The reply to a JSON-RPC call: its result, or an error.
	/// </summary>
	public class JsonRpcResponse<T>
	{
		public T result;
		public JsonRpcError error;
	}
}
