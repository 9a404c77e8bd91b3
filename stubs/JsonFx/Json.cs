// Stand-in for the JsonFx JSON library (JsonFx.Json 1.x): JsonReader / JsonWriter over public fields
// and properties, handed on to Newtonsoft.Json; a bad text throws JsonDeserializationException.
using System;
using Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonDeserializationException : Exception
	{
		public JsonDeserializationException(string message, Exception inner) : base(message, inner) { }
	}

	public static class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return default(T);
			}
			try
			{
				return JsonConvert.DeserializeObject<T>(value);
			}
			catch (JsonException e)
			{
				throw new JsonDeserializationException(e.Message, e);
			}
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}
}
