/*
 * Status reply describing one running instance: its pipe id, process details, active document and
 * active viewport.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses
{
    class RhinoStatusResponse : RemoteResponse
    {
        public override string GetTypeTag()
        {
            return "status";
        }

        /// <summary>
        /// Serialized as "pipeId". ScriptCommand passes this value to RCRPipeClient(string), which
        /// requires it to match the "rhinocode_remotepipe_&lt;digits&gt;" pattern.
        /// </summary>
        [JsonPropertyName("pipeId")]
        public string Id { get; set; }

        [JsonPropertyName("processId")]
        public int ProcessId { get; set; }

        [JsonPropertyName("processName")]
        public string ProcessName { get; set; }

        [JsonPropertyName("processVersion")]
        public string ProcessVersion { get; set; }

        [JsonPropertyName("processAge")]
        public int ProcessAge { get; set; }

        /// <summary>
        /// May be null, which is why ListCommand reads Title and Location through "?.".
        /// </summary>
        [JsonPropertyName("activeDoc")]
        public RhinoStatusDocument ActiveDocument { get; set; }

        [JsonPropertyName("activeViewport")]
        public string ActiveViewport { get; set; }
    }

    class RhinoStatusDocument
    {
        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("location")]
        public string Location { get; set; }
    }
}
