/*
 * Logs every token LitJson reads from a JSON string, with its value and the value's runtime type.
 * All tokens go into one Debug.Log message, indented by one tab per open object.
 */
using UnityEngine;
using LitJson;


public class JsonHelper {
	public static void ReadJson(string json)
	{
		JsonReader reader = new JsonReader(json);
		string indent = string.Empty;
		string str = string.Empty;
		while (reader.Read())
		{
			var type = (reader.Value == null) ? string.Empty : reader.Value.GetType().ToString();

			if (reader.Token.ToString() == "ObjectStart")
			{
				indent += "\t";
			}
			else if (reader.Token.ToString() == "ObjectEnd")
			{
				// Only object tokens change the indent; array tokens do not.
				indent = indent.Substring(0, indent.Length - 1);
			}

			str += indent + "Token:" + reader.Token + "\tValue:" + reader.Value + "\ttype:" + type + "\n";
		}

		Debug.Log(str);
	}
}
