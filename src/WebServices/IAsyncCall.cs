namespace GalsaNia.Core.WebServices
{
	/// <summary>
	/// A remote call that receives the reply text, or the error text, of its message.
	/// </summary>
	public interface IAsyncCall
	{
		void HandleResult(string resultText);
		void HandleError(string errorText);
	}
}
