// Stand-in for the SimpleJSON parser that ships inside the I2 Localization plug-in: a tree of
// nodes, built by System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace I2.Loc.SimpleJSON
{
	public class JSONNode : IEnumerable
	{
		public virtual string Value { get; set; } = string.Empty;

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual JSONNode this[string key]
		{
			get { return new JSONNode(); }
			set { }
		}

		public virtual JSONNode this[int index]
		{
			get { return new JSONNode(); }
			set { }
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		/// <summary>
		/// A value such as "2.7" gives 2 here, read through a double; SimpleJSON's AsInt uses
		/// int.TryParse and gives 0 for it.
		/// </summary>
		public int AsInt
		{
			get
			{
				double value;
				return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? (int)value : 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float value;
				return float.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0f;
			}
		}

		/// <summary>
		/// Only the exact text "true" counts here. SimpleJSON's AsBool also takes any casing
		/// bool.TryParse accepts and, failing that, treats any non-empty value as true.
		/// </summary>
		public bool AsBool
		{
			get { return Value == "true"; }
		}

		public virtual IEnumerator GetEnumerator()
		{
			yield break;
		}

		/// <summary>A node read where text is wanted gives its value.</summary>
		public static implicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		/// <summary>The node as JSON text: a string in quotes, a number as it is.</summary>
		public override string ToString()
		{
			return JsonSerializer.Serialize(Value);
		}

		internal static JSONNode From(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var node = new JSONClass();
					foreach (var property in element.EnumerateObject())
						node[property.Name] = From(property.Value);
					return node;
				case JsonValueKind.Array:
					var array = new JSONArray();
					foreach (var item in element.EnumerateArray())
						array.Add(From(item));
					return array;
				case JsonValueKind.String:
					return new JSONData(element.GetString(), true);
				default:
					return new JSONData(element.GetRawText(), false);
			}
		}
	}

	public class JSONData : JSONNode
	{
		private readonly bool _isString;

		public JSONData(string value, bool isString = true)
		{
			Value = value;
			_isString = isString;
		}

		public override string ToString()
		{
			return _isString ? base.ToString() : Value;
		}
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> _items = new List<JSONNode>();

		public override int Count
		{
			get { return _items.Count; }
		}

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < _items.Count ? _items[index] : new JSONNode(); }
			set { _items[index] = value; }
		}

		public void Add(JSONNode item)
		{
			_items.Add(item);
		}

		public override IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		public override string ToString()
		{
			return "[" + string.Join(",", _items.Select(i => i.ToString())) + "]";
		}
	}

	public class JSONClass : JSONNode
	{
		private readonly Dictionary<string, JSONNode> _members = new Dictionary<string, JSONNode>();

		public override int Count
		{
			get { return _members.Count; }
		}

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return _members.TryGetValue(key, out node) ? node : new JSONNode();
			}
			set { _members[key] = value; }
		}

		public override IEnumerator GetEnumerator()
		{
			return _members.Values.GetEnumerator();
		}

		public override string ToString()
		{
			return "{" + string.Join(",", _members.Select(m => JsonSerializer.Serialize(m.Key) + ":" + m.Value.ToString())) + "}";
		}
	}

	public static class JSON
	{
		/// <summary>The tree of a JSON text; null when the text is not JSON.</summary>
		public static JSONNode Parse(string aJSON)
		{
			try
			{
				using (var document = JsonDocument.Parse(aJSON))
					return JSONNode.From(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
