// Stand-in for SimpleJson's static reader/writer (SimpleJson.SimpleJson): parses with
// System.Text.Json into JsonObject / arrays / long or double / string / bool / null, and writes
// compact JSON (invariant culture).
//
// Array rule (so the game's casts hold): a nested array whose elements are all objects (this
// includes an empty array) becomes a List<JsonObject>; any other array becomes a JsonArray. The
// top-level value is always a JsonArray when it is an array.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJson
{
    public static class SimpleJson
    {
        public static object DeserializeObject(string json)
        {
            // Malformed text throws System.Text.Json's JsonException here, where the real
            // SimpleJson throws a SerializationException.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                object value = Read(doc.RootElement);
                if (value is List<JsonObject> objects)
                {
                    JsonArray array = new JsonArray();
                    array.AddRange(objects);
                    value = array;
                }
                return value;
            }
        }

        public static T DeserializeObject<T>(string json)
        {
            // Only a cast here, while the real SimpleJson maps the parsed value onto T through its
            // serializer strategy, so T must be the runtime type: DeserializeObject<int>("5")
            // fails because the parsed value is a boxed long.
            return (T)DeserializeObject(json);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Read(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    List<object> items = new List<object>();
                    bool allObjects = true;
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        object v = Read(item);
                        allObjects &= v is JsonObject;
                        items.Add(v);
                    }
                    if (allObjects) return items.ConvertAll(v => (JsonObject)v);
                    JsonArray array = new JsonArray();
                    array.AddRange(items);
                    return array;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string SerializeObject(object value)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null:
                    sb.Append("null");
                    break;
                case string s:
                    WriteString(sb, s);
                    break;
                case char c:
                    WriteString(sb, c.ToString());
                    break;
                case bool b:
                    sb.Append(b ? "true" : "false");
                    break;
                case Enum en:
                    sb.Append(Convert.ToInt64(en, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                    break;
                case IConvertible num when IsNumber(num):
                    sb.Append(num.ToString(CultureInfo.InvariantCulture));
                    break;
                case IEnumerable<KeyValuePair<string, object>> pairs:
                    WriteObject(sb, pairs, p => p.Key, p => p.Value);
                    break;
                case IDictionary dict:
                    List<DictionaryEntry> entries = new List<DictionaryEntry>();
                    foreach (DictionaryEntry entry in dict) entries.Add(entry);
                    WriteObject(sb, entries, p => p.Key.ToString(), p => p.Value);
                    break;
                case IEnumerable list:
                    sb.Append('[');
                    bool first = true;
                    foreach (object item in list)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Write(sb, item);
                    }
                    sb.Append(']');
                    break;
                default:
                    // Any other object is written as its ToString text in quotes, where the real
                    // SimpleJson writes an object's public fields and properties as a JSON object.
                    WriteString(sb, value.ToString());
                    break;
            }
        }

        static bool IsNumber(IConvertible value)
        {
            TypeCode code = value.GetTypeCode();
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        static void WriteObject<T>(StringBuilder sb, IEnumerable<T> pairs, Func<T, string> key, Func<T, object> val)
        {
            sb.Append('{');
            bool first = true;
            foreach (T pair in pairs)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, key(pair));
                sb.Append(':');
                Write(sb, val(pair));
            }
            sb.Append('}');
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
