// Small working replacement of the JSONObject library, handing on to System.Text.Json: an object's
// keys in the file's order with their values in list, an array's items in list, a number in n, a
// string in str. Text that is empty or not JSON gives an object whose ToString() is empty.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public readonly List<string> keys = new List<string>();

    public readonly List<JSONObject> list = new List<JSONObject>();

    public float n;

    public string str;

    private readonly string text = "";

    public JSONObject(string json)
    {
        try
        {
            using JsonDocument document = JsonDocument.Parse(json);
            text = Read(document.RootElement);
        }
        catch (JsonException)
        {
        }
    }

    private JSONObject(JsonElement element) => text = Read(element);

    private string Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                foreach (JsonElement item in element.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.Number:
                n = element.GetSingle();
                break;
            case JsonValueKind.String:
                str = element.GetString();
                break;
        }
        return element.GetRawText();
    }

    public JSONObject this[string key] => keys.IndexOf(key) is int i && i >= 0 ? list[i] : null;

    public JSONObject this[int index] => list[index];

    public int Count => list.Count;

    public override string ToString() => text;
}
