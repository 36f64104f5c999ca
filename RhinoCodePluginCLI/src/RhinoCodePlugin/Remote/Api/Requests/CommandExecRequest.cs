using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Requests
{
    /// <summary>
    /// No command is sent at this point; CmdCommand only prints a notice, and this type is used
    /// only when reading requests.
    /// </summary>
    class CommandExecRequest : RemoteExecRequest
    {
        public override string GetTypeTag()
        {
            return "command";
        }

        /// <summary>
        /// Command to be executed
        /// </summary>
        [JsonPropertyName("command")]
        public string Command { get; set; }

        /// <summary>
        /// Arguments of given command
        /// </summary>
        [JsonPropertyName("args")]
        public string Args { get; set; }
    }
}
