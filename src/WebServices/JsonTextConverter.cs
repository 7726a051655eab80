using Newtonsoft.Json;

namespace GalsaNia.Core.WebServices
{
	/// <summary>
	/// Turns objects into JSON text and back, handing the work on to Newtonsoft.Json.
	/// </summary>
	public class JsonTextConverter
	{
		public string SerializeObject(object value)
		{
			return JsonConvert.SerializeObject(value);
		}

		public T DeserializeObject<T>(string value)
		{
			return JsonConvert.DeserializeObject<T>(value);
		}
	}
}
