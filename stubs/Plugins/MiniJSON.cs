/*
 * Stand-in for the MiniJSON helper script the game shipped with (only jsonDecode is called).
 * The parsing is handed on to System.Text.Json; this file only converts the parsed document into
 * the shapes MiniJSON returns: Hashtable for objects, ArrayList for arrays, string, double, bool, null.
 */
using System.Collections;
using System.Text.Json;

public static class MiniJSON
{
    /// <summary>The value the JSON text holds, or null if the text is not valid JSON.</summary>
    public static object jsonDecode(string json)
    {
        if (json == null)
            return null;
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
                return Convert(document.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                    table[property.Name] = Convert(property.Value);
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray())
                    list.Add(Convert(item));
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
