// Stand-in for the JSONObject library: reads a JSON text through System.Text.Json.
using System.Linq;
using System.Text.Json;

public class JSONObject
{
	readonly JsonElement element;

	public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement.Clone()) { }

	JSONObject(JsonElement element) { this.element = element; }

	public JSONObject GetField(string name) =>
		element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out var v) ? new JSONObject(v) : null;

	/// <summary>Elements of an array or fields of an object.</summary>
	public int Count => element.ValueKind == JsonValueKind.Array ? element.GetArrayLength()
		: element.ValueKind == JsonValueKind.Object ? element.EnumerateObject().Count() : 0;

	public JSONObject this[int index] => new JSONObject(element.ValueKind == JsonValueKind.Array
		? element[index] : element.EnumerateObject().ElementAt(index).Value);

	/// <summary>The value of a string, else null.</summary>
	public string str => element.ValueKind == JsonValueKind.String ? element.GetString() : null;
}
