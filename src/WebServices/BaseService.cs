namespace GalsaNia.Core.WebServices
{
	/// <summary>
	/// A remote service at a base URL, whose calls go through its RemoteServices.
	/// </summary>
	public class BaseService
	{
		private readonly RemoteServices _remoteServices;
		private readonly string _baseUrl;

		public BaseService(RemoteServices remoteServices, string baseUrl)
		{
			_remoteServices = remoteServices;
			_baseUrl = baseUrl;
		}

		public RemoteServices RemoteServices
		{
			get { return _remoteServices; }
		}

		/// <summary>
		/// Joins the base URL and the given one with a single slash.
		/// </summary>
		public string BuildUrl(string url)
		{
			return _baseUrl.TrimEnd('/') + "/" + url.TrimStart('/');
		}
	}
}
