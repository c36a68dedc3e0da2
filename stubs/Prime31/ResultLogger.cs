// Stand-in for Prime31's ResultLogger (not rebuilt): writes a Graph result to standard error as "key: value" lines,
// keys in order so that runs repeat, nested tables and lists indented beneath their key.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Prime31
{
	public static class ResultLogger
	{
		public static void logObject(object result)
		{
			var builder = new StringBuilder();
			if (result is IDictionary || result is IList)
				AppendValue(builder, string.Empty, result);
			else
				builder.Append(result == null ? "null" : Convert.ToString(result, CultureInfo.InvariantCulture)).Append('\n');
			Write(builder);
		}

		public static void logHashtable(Hashtable result)
		{
			var builder = new StringBuilder();
			addHashtableToString(builder, result);
			Write(builder);
		}

		public static void addHashtableToString(StringBuilder builder, Hashtable item)
		{
			AppendValue(builder, string.Empty, item);
		}

		static void AppendValue(StringBuilder builder, string indent, object value)
		{
			if (value is IDictionary table)
			{
				foreach (object key in table.Keys.Cast<object>().OrderBy(k => Convert.ToString(k, CultureInfo.InvariantCulture), StringComparer.Ordinal))
					AppendEntry(builder, indent, Convert.ToString(key, CultureInfo.InvariantCulture), table[key]);
			}
			else if (value is IList list)
			{
				for (int i = 0; i < list.Count; i++)
					AppendEntry(builder, indent, "[" + i + "]", list[i]);
			}
		}

		static void AppendEntry(StringBuilder builder, string indent, string label, object value)
		{
			if (value is IDictionary || value is IList)
			{
				builder.Append(indent).Append(label).Append(":\n");
				AppendValue(builder, indent + "  ", value);
			}
			else
				builder.Append(indent).Append(label).Append(": ").Append(value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture)).Append('\n');
		}

		static void Write(StringBuilder builder)
		{
			string text = builder.ToString().TrimEnd('\n');
			if (text.Length == 0)
				text = "(empty)";
			// Prime31's logger writes through Unity's Debug.Log; each line here goes to standard
			// error instead.
			foreach (string line in text.Split('\n'))
				Log.Line(line);
		}
	}
}
