/*
 * Status reply describing one running host: its pipe name under "pipeId", its process id, name,
 * version and age, and its active document and viewport.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses
{
    internal class RhinoStatusResponse : RemoteResponse
    {
        public override string GetTypeTag()
        {
            return "status";
        }

        [JsonPropertyName("pipeId")]
        public string Id { get; set; }

        [JsonPropertyName("processId")]
        public int ProcessId { get; set; }

        [JsonPropertyName("processName")]
        public string ProcessName { get; set;  }

        [JsonPropertyName("processVersion")]
        public string ProcessVersion { get; set; }

        /// <summary>
        /// Holds whole minutes, as filled in by the server after rounding the elapsed time.
        /// </summary>
        [JsonPropertyName("processAge")]
        public int ProcessAge { get; set; }

        /// <summary>
        /// The fields inside may be null when the host has no active document.
        /// </summary>
        [JsonPropertyName("activeDoc")]
        public RhinoStatusDocument ActiveDocument { get; set; }

        [JsonPropertyName("activeViewport")]
        public string ActiveViewport { get; set; }
    }
}
