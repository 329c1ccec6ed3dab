// Stand-in for LitJson.JsonMapper (the game's modified LitJson); parsing is System.Text.Json's.
using System.Text.Json;

namespace LitJson
{
    public class JsonMapper
    {
        private static readonly JsonDocumentOptions s_pobjOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        public static JsonData ToObject(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json.Trim('\uFEFF', ' ', '\t', '\r', '\n'), s_pobjOptions))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (System.Text.Json.JsonException e)
            {
                // Messages come from the System.Text.Json parser, so they differ from those of
                // LitJson's own reader.
                throw new JsonException(e.Message);
            }
        }

        private static JsonData Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonData obj = new JsonData();
                    obj.SetJsonType(JsonType.Object);
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = Convert(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonData array = new JsonData();
                    array.SetJsonType(JsonType.Array);
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(Convert(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JsonData(element.GetString());
                case JsonValueKind.Number:
                    int n32Value;
                    long n64Value;
                    if (element.GetRawText().IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
                    {
                        if (element.TryGetInt32(out n32Value))
                        {
                            return new JsonData(n32Value);
                        }
                        if (element.TryGetInt64(out n64Value))
                        {
                            return new JsonData(n64Value);
                        }
                    }
                    return new JsonData(element.GetDouble());
                case JsonValueKind.True:
                    return new JsonData(true);
                case JsonValueKind.False:
                    return new JsonData(false);
            }
            return null;
        }
    }

    // LitJson's error for text that is not JSON.
    public class JsonException : System.Exception
    {
        public JsonException(string message) : base(message)
        {
        }
    }
}
