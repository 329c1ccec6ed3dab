// Stand-in for LitJson.JsonData (the game's modified LitJson).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public class JsonData : IEquatable<JsonData>
    {
        private JsonType m_eType;
        private string m_strValue;
        private long m_n64Value;
        private double m_dValue;
        private bool m_bValue;
        private List<JsonData> m_listItems;
        private List<string> m_listKeys;
        private Dictionary<string, JsonData> m_dictValues;

        public JsonData()
        {
        }

        public JsonData(bool value)
        {
            m_eType = JsonType.Boolean;
            m_bValue = value;
        }

        public JsonData(int value)
        {
            m_eType = JsonType.Int;
            m_n64Value = value;
        }

        public JsonData(long value)
        {
            m_eType = JsonType.Long;
            m_n64Value = value;
        }

        public JsonData(double value)
        {
            m_eType = JsonType.Double;
            m_dValue = value;
        }

        public JsonData(string value)
        {
            m_eType = JsonType.String;
            m_strValue = value;
        }

        public bool IsObject { get { return m_eType == JsonType.Object; } }
        public bool IsArray { get { return m_eType == JsonType.Array; } }
        public bool IsString { get { return m_eType == JsonType.String; } }
        public bool IsInt { get { return m_eType == JsonType.Int; } }
        public bool IsBoolean { get { return m_eType == JsonType.Boolean; } }

        private bool IsNumber
        {
            get { return m_eType == JsonType.Int || m_eType == JsonType.Long || m_eType == JsonType.Double; }
        }

        public int Count
        {
            get
            {
                switch (m_eType)
                {
                    case JsonType.Array:
                        return m_listItems.Count;
                    case JsonType.Object:
                        return m_listKeys.Count;
                    case JsonType.None:
                        return 0;
                }
                throw new InvalidOperationException("JsonData is not a collection");
            }
        }

        /// <summary>
        /// A missing key, or a value that is not an object, gives null in this stub; LitJson's
        /// getter throws for a value of another type, turns an empty one into an object and throws
        /// KeyNotFoundException for a missing key.
        /// </summary>
        public JsonData this[string key]
        {
            get
            {
                JsonData value;
                if (m_eType == JsonType.Object && m_dictValues.TryGetValue(key, out value))
                {
                    return value;
                }
                return null;
            }
            set
            {
                EnsureObject();
                if (!m_dictValues.ContainsKey(key))
                {
                    m_listKeys.Add(key);
                }
                m_dictValues[key] = value;
            }
        }

        public JsonData this[int index]
        {
            get
            {
                if (m_eType == JsonType.Object)
                {
                    return m_dictValues[m_listKeys[index]];
                }
                EnsureArray();
                return m_listItems[index];
            }
        }

        public bool Contains(string key)
        {
            return m_eType == JsonType.Object && m_dictValues.ContainsKey(key);
        }

        public void Add(JsonData value)
        {
            EnsureArray();
            m_listItems.Add(value);
        }

        private void EnsureObject()
        {
            if (m_eType == JsonType.None)
            {
                m_eType = JsonType.Object;
                m_listKeys = new List<string>();
                m_dictValues = new Dictionary<string, JsonData>();
            }
            else if (m_eType != JsonType.Object)
            {
                throw new InvalidOperationException("JsonData is not an object");
            }
        }

        private void EnsureArray()
        {
            if (m_eType == JsonType.None)
            {
                m_eType = JsonType.Array;
                m_listItems = new List<JsonData>();
            }
            else if (m_eType != JsonType.Array)
            {
                throw new InvalidOperationException("JsonData is not an array");
            }
        }

        /// <summary>
        /// Always clears the value first, so asking for the type the value already has empties an
        /// object or array; LitJson returns at once when the type is unchanged.
        /// </summary>
        public void SetJsonType(JsonType type)
        {
            m_eType = JsonType.None;
            m_strValue = null;
            m_n64Value = 0;
            m_dValue = 0;
            m_bValue = false;
            if (type == JsonType.Object)
            {
                EnsureObject();
            }
            else if (type == JsonType.Array)
            {
                EnsureArray();
            }
            else
            {
                m_eType = type;
                if (type == JsonType.String)
                {
                    m_strValue = string.Empty;
                }
            }
        }

        public bool Equals(JsonData other)
        {
            if (other == null)
            {
                return false;
            }
            if (IsNumber && other.IsNumber)
            {
                if (m_eType == JsonType.Double || other.m_eType == JsonType.Double)
                {
                    return ToDouble() == other.ToDouble();
                }
                return m_n64Value == other.m_n64Value;
            }
            if (m_eType != other.m_eType)
            {
                return false;
            }
            switch (m_eType)
            {
                case JsonType.String:
                    return m_strValue == other.m_strValue;
                case JsonType.Boolean:
                    return m_bValue == other.m_bValue;
                case JsonType.None:
                    return true;
            }
            return ReferenceEquals(this, other);
        }

        private double ToDouble()
        {
            return m_eType == JsonType.Double ? m_dValue : m_n64Value;
        }

        private static InvalidCastException CastError(string strType)
        {
            return new InvalidCastException("JsonData doesn't hold " + strType);
        }

        /// <summary>
        /// Only bool, int and string convert implicitly in this stub; LitJson also converts long
        /// and double.
        /// </summary>
        public static implicit operator JsonData(bool value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(int value)
        {
            return new JsonData(value);
        }

        public static implicit operator JsonData(string value)
        {
            return new JsonData(value);
        }

        public static explicit operator bool(JsonData data)
        {
            if (data == null || !data.IsBoolean)
            {
                throw CastError("a boolean");
            }
            return data.m_bValue;
        }

        /// <summary>
        /// Takes Long and Double values too, cutting a double toward zero and throwing
        /// OverflowException for a long outside int range; LitJson's cast accepts only an Int and
        /// throws InvalidCastException for anything else.
        /// </summary>
        public static explicit operator int(JsonData data)
        {
            if (data == null || !data.IsNumber)
            {
                throw CastError("a number");
            }
            return data.m_eType == JsonType.Double ? (int)data.m_dValue : checked((int)data.m_n64Value);
        }

        public static explicit operator string(JsonData data)
        {
            // A null JsonData gives null here, where LitJson's cast throws.
            if (data == null)
            {
                return null;
            }
            if (!data.IsString)
            {
                throw CastError("a string");
            }
            return data.m_strValue;
        }

        /// <summary>
        /// Objects and arrays print as JSON and an empty value as an empty string in this stub;
        /// LitJson's ToString gives fixed placeholder text for those.
        /// </summary>
        public override string ToString()
        {
            switch (m_eType)
            {
                case JsonType.String:
                    return m_strValue;
                case JsonType.Int:
                case JsonType.Long:
                    return m_n64Value.ToString(CultureInfo.InvariantCulture);
                case JsonType.Double:
                    return m_dValue.ToString("R", CultureInfo.InvariantCulture);
                case JsonType.Boolean:
                    return m_bValue.ToString();
                case JsonType.None:
                    return string.Empty;
            }
            return ToJson();
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            WriteJson(sb);
            return sb.ToString();
        }

        private void WriteJson(StringBuilder sb)
        {
            switch (m_eType)
            {
                case JsonType.Object:
                    sb.Append('{');
                    for (int i = 0; i < m_listKeys.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        WriteString(sb, m_listKeys[i]);
                        sb.Append(':');
                        WriteValue(sb, m_dictValues[m_listKeys[i]]);
                    }
                    sb.Append('}');
                    break;
                case JsonType.Array:
                    sb.Append('[');
                    for (int i = 0; i < m_listItems.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }
                        WriteValue(sb, m_listItems[i]);
                    }
                    sb.Append(']');
                    break;
                case JsonType.String:
                    WriteString(sb, m_strValue);
                    break;
                case JsonType.Double:
                    string strNumber = m_dValue.ToString("R", CultureInfo.InvariantCulture);
                    sb.Append(strNumber);
                    if (strNumber.IndexOfAny(new char[] { '.', 'E', 'N', 'I' }) < 0)
                    {
                        sb.Append(".0");
                    }
                    break;
                case JsonType.Boolean:
                    sb.Append(m_bValue ? "true" : "false");
                    break;
                case JsonType.None:
                    sb.Append("null");
                    break;
                default:
                    sb.Append(m_n64Value.ToString(CultureInfo.InvariantCulture));
                    break;
            }
        }

        private static void WriteValue(StringBuilder sb, JsonData value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else
            {
                value.WriteJson(sb);
            }
        }

        private static void WriteString(StringBuilder sb, string str)
        {
            if (str == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
