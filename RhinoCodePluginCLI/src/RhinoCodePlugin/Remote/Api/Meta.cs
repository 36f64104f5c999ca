/*
 * Holds the protocol version carried in each message, defaulting to "1.0".
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api
{
    internal class Meta
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = "1.0";
    }
}
