// Stand-in for MiniJSON (the plug-ins' Hashtable/ArrayList JSON coder); parsing is System.Text.Json's.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Decode(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string jsonEncode(object json)
    {
        StringBuilder sb = new StringBuilder();
        Encode(sb, json);
        return sb.ToString();
    }

    private static object Decode(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    table[property.Name] = Decode(property.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(Decode(item));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
        }
        return null;
    }

    private static void Encode(StringBuilder sb, object value)
    {
        if (value == null)
        {
            sb.Append("null");
        }
        else if (value is string || value is char)
        {
            sb.Append(JsonSerializer.Serialize(value.ToString()));
        }
        else if (value is bool)
        {
            sb.Append((bool)value ? "true" : "false");
        }
        else if (value is IDictionary)
        {
            IDictionary dict = (IDictionary)value;
            sb.Append('{');
            bool bFirst = true;
            foreach (DictionaryEntry entry in dict)
            {
                if (!bFirst)
                {
                    sb.Append(',');
                }
                bFirst = false;
                sb.Append(JsonSerializer.Serialize(entry.Key.ToString()));
                sb.Append(':');
                Encode(sb, entry.Value);
            }
            sb.Append('}');
        }
        else if (value is IEnumerable)
        {
            sb.Append('[');
            bool bFirst = true;
            foreach (object item in (IEnumerable)value)
            {
                if (!bFirst)
                {
                    sb.Append(',');
                }
                bFirst = false;
                Encode(sb, item);
            }
            sb.Append(']');
        }
        else if (value is IConvertible)
        {
            sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
        }
        else
        {
            sb.Append(JsonSerializer.Serialize(value.ToString()));
        }
    }
}
