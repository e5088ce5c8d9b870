// Stand-in for the JSONObject library: a JSON value tree that keeps object fields in the order added.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	/// <summary>
	/// The values of an object (in field order) or of an array.
	/// </summary>
	public List<JSONObject> list;
	public string str;
	public float n;

	private List<string> _keys;
	private bool _b;

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY)
		{
			list = new List<JSONObject>();
		}
		if (t == Type.OBJECT)
		{
			_keys = new List<string>();
		}
	}

	/// <summary>
	/// Parses JSON text; text that is not JSON gives a NULL object.
	/// </summary>
	public JSONObject(string json)
	{
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json ?? string.Empty))
			{
				Read(document.RootElement);
			}
		}
		catch (JsonException)
		{
			type = Type.NULL;
			list = null;
			_keys = null;
		}
	}

	private JSONObject(JsonElement element)
	{
		Read(element);
	}

	private void Read(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				list = new List<JSONObject>();
				_keys = new List<string>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					_keys.Add(property.Name);
					list.Add(new JSONObject(property.Value));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(new JSONObject(item));
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = element.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = (float)element.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				_b = element.ValueKind == JsonValueKind.True;
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	public void AddField(string name, float val)
	{
		JSONObject number = new JSONObject(Type.NUMBER);
		number.n = val;
		// On a value that is not an OBJECT, _keys (and for non-arrays also list) is null here, so
		// this throws, unlike the JSONObject library, which first turns the value into an object
		// and then adds the field.
		_keys.Add(name);
		list.Add(number);
	}

	/// <summary>
	/// JSON text of the value; pretty puts each field and element on its own tab-indented line.
	/// </summary>
	public string Print(bool pretty)
	{
		StringBuilder builder = new StringBuilder();
		Write(builder, pretty, 0);
		return builder.ToString();
	}

	private void Write(StringBuilder builder, bool pretty, int depth)
	{
		switch (type)
		{
			case Type.STRING:
				MiniJSON.Json.WriteString(builder, str);
				break;
			case Type.NUMBER:
				builder.Append(n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL:
				builder.Append(_b ? "true" : "false");
				break;
			case Type.BAKED:
				builder.Append(str);
				break;
			case Type.OBJECT:
			case Type.ARRAY:
				builder.Append(type == Type.OBJECT ? '{' : '[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
					{
						builder.Append(',');
					}
					if (pretty)
					{
						builder.Append('\n').Append('\t', depth + 1);
					}
					if (type == Type.OBJECT)
					{
						MiniJSON.Json.WriteString(builder, _keys[i]);
						builder.Append(pretty ? ": " : ":");
					}
					list[i].Write(builder, pretty, depth + 1);
				}
				if (pretty && list.Count > 0)
				{
					builder.Append('\n').Append('\t', depth);
				}
				builder.Append(type == Type.OBJECT ? '}' : ']');
				break;
			default:
				builder.Append("null");
				break;
		}
	}
}
