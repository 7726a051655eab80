using Newtonsoft.Json;

namespace GalsaNia.Core.WebServices
{
	/// <summary>
	/// Turns objects into JSON text and back, handing the work on to Newtonsoft.Json. Reading skips
	/// null values, so a reply whose result is null leaves a value typed result at its default.
	/// </summary>
	public class JsonTextConverter
	{
		private static readonly JsonSerializerSettings _readSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

		public string SerializeObject(object value)
		{
			return JsonConvert.SerializeObject(value);
		}

		public T DeserializeObject<T>(string value)
		{
			return JsonConvert.DeserializeObject<T>(value, _readSettings);
		}
	}
}
