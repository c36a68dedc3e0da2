// Stand-in for LitJson (not served by NuGet): JsonMapper.ToObject as TTx Revolution calls it, built on this stand-in's JsonReader.
using System;
using System.Globalization;
using System.Reflection;

namespace LitJson
{
	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			var reader = new JsonReader(json);
			if (!reader.Read())
				throw new JsonException("Empty JSON text");
			return Build(reader);
		}

		// Builds the node whose first token the reader is on; a JSON null gives a C# null.
		static JsonData Build(JsonReader r)
		{
			switch (r.Token)
			{
				case JsonToken.ObjectStart:
					var obj = new JsonData(JsonToken.ObjectStart);
					while (r.Read() && r.Token != JsonToken.ObjectEnd)
					{
						string key = (string)r.Value;
						r.Read();
						obj.Set(key, Build(r));
					}
					return obj;
				case JsonToken.ArrayStart:
					var array = new JsonData(JsonToken.ArrayStart);
					while (r.Read() && r.Token != JsonToken.ArrayEnd)
						array.Add(Build(r));
					return array;
				case JsonToken.Null:
					return null;
				default:
					return new JsonData(r.Token, r.Value);
			}
		}

		// Sets T's public fields and settable properties named like the object's properties; others are ignored.
		public static T ToObject<T>(string json)
		{
			JsonData data = ToObject(json);
			if (data == null || data.kind != JsonToken.ObjectStart)
				throw new JsonException("JSON text is not an object: cannot make a " + typeof(T));
			object target = Activator.CreateInstance<T>();
			for (int i = 0; i < data.Count; i++)
			{
				JsonData node = data[i];
				string name = data.Key(i);
				FieldInfo field = typeof(T).GetField(name, BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
				{
					field.SetValue(target, Convert(node, field.FieldType));
					continue;
				}
				PropertyInfo prop = typeof(T).GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
				if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
					prop.SetValue(target, Convert(node, prop.PropertyType));
			}
			return (T)target;
		}

		static object Convert(JsonData node, Type type)
		{
			if (node == null)
				return null;
			if (type.IsInstanceOfType(node))
				return node;
			if (type == typeof(string))
				return node.kind == JsonToken.String ? (string)node.value : node.ToJson();
			if (node.value == null)
				throw new JsonException("Cannot put a JSON " + (node.IsArray ? "array" : "object") + " into a " + type);
			return System.Convert.ChangeType(node.value, type, CultureInfo.InvariantCulture);
		}
	}
}
