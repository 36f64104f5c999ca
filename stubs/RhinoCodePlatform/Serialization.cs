// Stand-in for the host application's scripting platform: the JSON reader and writer it uses
// for its own files.
using System.Text.Json;

namespace Rhino.Runtime.Code.Serialization.Json
{
    public static class RhinoCodeJson
    {
        public static T Deserialize<T>(string json, JsonSerializerOptions readerOptions = null) => JsonSerializer.Deserialize<T>(json, readerOptions);

        public static string Serialize<T>(T value, JsonSerializerOptions writerOptions = null) => JsonSerializer.Serialize(value, writerOptions);
    }
}
