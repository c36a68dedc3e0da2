// Stand-in for LitJson (not served by NuGet): the members TTx Revolution calls, parsing handed on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace LitJson
{
	public enum JsonToken { None, ObjectStart, PropertyName, ObjectEnd, ArrayStart, ArrayEnd, Int, Long, Double, String, Boolean, Null }

	public class JsonException : Exception
	{
		public JsonException(string message, Exception inner = null) : base(message, inner) { }
	}

	// Tokenizes the whole text up front; a syntax error is kept and thrown by Read once the tokens before it are used up.
	public class JsonReader
	{
		readonly List<(JsonToken token, object value)> tokens = new List<(JsonToken, object)>();
		readonly Exception error;
		int pos = -1;

		public JsonToken Token { get; private set; }
		public object Value { get; private set; }

		public JsonReader(string json)
		{
			if (json == null)
				throw new ArgumentNullException(nameof(json));
			// Utf8JsonReader rejects single-quoted strings, which LitJson's reader accepts by
			// default.
			var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(json), new JsonReaderOptions { CommentHandling = JsonCommentHandling.Skip });
			try
			{
				while (reader.Read())
					tokens.Add(Convert(ref reader));
			}
			catch (System.Text.Json.JsonException e)
			{
				error = new JsonException("Invalid JSON: " + e.Message, e);
			}
		}

		static (JsonToken, object) Convert(ref Utf8JsonReader r)
		{
			switch (r.TokenType)
			{
				case JsonTokenType.StartObject: return (JsonToken.ObjectStart, null);
				case JsonTokenType.EndObject: return (JsonToken.ObjectEnd, null);
				case JsonTokenType.StartArray: return (JsonToken.ArrayStart, null);
				case JsonTokenType.EndArray: return (JsonToken.ArrayEnd, null);
				case JsonTokenType.PropertyName: return (JsonToken.PropertyName, r.GetString());
				case JsonTokenType.String: return (JsonToken.String, r.GetString());
				case JsonTokenType.True: return (JsonToken.Boolean, true);
				case JsonTokenType.False: return (JsonToken.Boolean, false);
				case JsonTokenType.Number:
					if (r.TryGetInt32(out int i))
						return (JsonToken.Int, i);
					if (r.TryGetInt64(out long l))
						return (JsonToken.Long, l);
					return (JsonToken.Double, r.GetDouble());
				default: return (JsonToken.Null, null);
			}
		}

		public bool Read()
		{
			if (pos < tokens.Count)
				pos++;
			if (pos < tokens.Count)
			{
				(Token, Value) = tokens[pos];
				return true;
			}
			Token = JsonToken.None;
			Value = null;
			if (error != null)
				throw error;
			return false;
		}

		public void Close()
		{
			pos = tokens.Count;
			Token = JsonToken.None;
			Value = null;
		}
	}
}
