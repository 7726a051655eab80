namespace GalsaNia.Core.WebServices
{
	/// <summary>
	/// Sends web messages and hands back the ones that have finished.
	/// </summary>
	public interface IWebMessageQueue
	{
		void Init();
		bool HasNewMessages();
		WebMessage Receive();
		void Send(WebMessage message);
	}
}
