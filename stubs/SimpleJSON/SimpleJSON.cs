// Stand-in for the SimpleJSON parser: a small working replacement that hands the parsing to
// System.Text.Json. A missing key or index reads as null, 0 and Count 0.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	/// <summary>
	/// Nodes are read-only here, with no setters, Add or Remove, unlike SimpleJSON, whose indexers
	/// also write and whose nodes come as array, object, string and number classes.
	/// </summary>
	public class JSONNode
	{
		readonly JsonElement? element;

		internal JSONNode(JsonElement? element) { this.element = element; }

		public JSONNode this[string key]
		{
			get
			{
				JsonElement child;
				if (element.HasValue && element.Value.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(key, out child)) return new JSONNode(child);
				return new JSONNode(null);
			}
		}

		public JSONNode this[int index]
		{
			get
			{
				if (element.HasValue && element.Value.ValueKind == JsonValueKind.Array && index >= 0 && index < element.Value.GetArrayLength()) return new JSONNode(element.Value[index]);
				return new JSONNode(null);
			}
		}

		public int Count
		{
			get
			{
				if (!element.HasValue) return 0;
				if (element.Value.ValueKind == JsonValueKind.Array) return element.Value.GetArrayLength();
				if (element.Value.ValueKind == JsonValueKind.Object) return element.Value.EnumerateObject().Count();
				return 0;
			}
		}

		public string Value
		{
			get
			{
				if (!element.HasValue || element.Value.ValueKind == JsonValueKind.Null) return null;
				return element.Value.ValueKind == JsonValueKind.String ? element.Value.GetString() : element.Value.GetRawText();
			}
		}

		public float AsFloat
		{
			get
			{
				float result;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
			}
		}

		public int AsInt { get { return (int)AsFloat; } }

		public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

		public override string ToString() { return Value; }
	}

	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text)) return new JSONNode(document.RootElement.Clone());
		}
	}
}
