using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Requests
{
    /// <summary>
    /// Location is sent as given and is not checked or made absolute on this side.
    /// </summary>
    class ScriptExecRequest : RemoteExecRequest
    {
        public override string GetTypeTag()
        {
            return "script";
        }

        /// <summary>
        /// Path of script to be executed
        /// </summary>
        [JsonPropertyName("location")]
        public string Location { get; set; }

        /// <summary>
        /// Kind of programming language used in the script.
        /// </summary>
        [JsonPropertyName("language")]
        public ScriptLanguage Language { get; set; }

        /// <summary>
        /// Configs to be passed as arguments to the executed script.
        /// </summary>
        [JsonPropertyName("configs")]
        public string Configs { get; set; }
    }

    class ScriptLanguage
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }
    }
}
