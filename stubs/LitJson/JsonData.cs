// Stand-in for LitJson (not served by NuGet): the JsonData members TTx Revolution calls; a JSON null is kept as a C# null entry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
	public class JsonData
	{
		// ObjectStart for an object, ArrayStart for an array, else the scalar's token (String, Int, Long, Double, Boolean).
		internal readonly JsonToken kind;
		internal readonly object value;
		readonly OrderedDictionary<string, JsonData> props;
		readonly List<JsonData> items;

		internal JsonData(JsonToken kind, object value = null)
		{
			this.kind = kind;
			this.value = value;
			if (kind == JsonToken.ObjectStart)
				props = new OrderedDictionary<string, JsonData>();
			else if (kind == JsonToken.ArrayStart)
				items = new List<JsonData>();
		}

		internal void Set(string key, JsonData node) => props[key] = node;
		internal void Add(JsonData node) => items.Add(node);
		internal string Key(int index) => props.GetAt(index).Key;

		public bool IsArray => items != null;
		public bool IsBoolean => kind == JsonToken.Boolean;

		public JsonData this[string key]
		{
			get
			{
				if (props == null)
					throw new InvalidOperationException("JsonData is not an object");
				return props[key];
			}
		}

		public JsonData this[int index]
		{
			get
			{
				if (items != null)
					return items[index];
				if (props != null)
					return props.GetAt(index).Value;
				throw new InvalidOperationException("JsonData is not an array");
			}
		}

		public int Count
		{
			get
			{
				if (items != null)
					return items.Count;
				if (props != null)
					return props.Count;
				throw new InvalidOperationException("JsonData is not an object or array");
			}
		}

		public void Clear()
		{
			if (items != null)
				items.Clear();
			else if (props != null)
				props.Clear();
			else
				throw new InvalidOperationException("JsonData is not an object or array");
		}

		public string ToJson()
		{
			var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(this, writer);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Write(JsonData node, Utf8JsonWriter w)
		{
			if (node == null)
			{
				w.WriteNullValue();
				return;
			}
			switch (node.kind)
			{
				case JsonToken.ObjectStart:
					w.WriteStartObject();
					foreach (var p in node.props)
					{
						w.WritePropertyName(p.Key);
						Write(p.Value, w);
					}
					w.WriteEndObject();
					break;
				case JsonToken.ArrayStart:
					w.WriteStartArray();
					foreach (var item in node.items)
						Write(item, w);
					w.WriteEndArray();
					break;
				case JsonToken.String: w.WriteStringValue((string)node.value); break;
				case JsonToken.Int: w.WriteNumberValue((int)node.value); break;
				case JsonToken.Long: w.WriteNumberValue((long)node.value); break;
				case JsonToken.Double: w.WriteNumberValue((double)node.value); break;
				case JsonToken.Boolean: w.WriteBooleanValue((bool)node.value); break;
			}
		}

		public override string ToString()
		{
			if (props != null)
				return "JsonData object";
			if (items != null)
				return "JsonData array";
			return value.ToString();
		}
	}
}
