// Stand-in for JsonFx's writer (JsonFx.Json.JsonWriter): hands on to the SimpleJson stand-in's writer.
namespace JsonFx.Json
{
    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return SimpleJson.SimpleJson.SerializeObject(value);
        }
    }
}
