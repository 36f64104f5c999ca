/*
 * Request carrying a command name and an argument string; its "command" type tag replaces the
 * "exec" tag of its base.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Requests;

class CommandExecRequest : RemoteExecRequest
{
    public override string GetTypeTag() => "command";

    [JsonPropertyName("command")]
    public string Command { get; set; }

    [JsonPropertyName("args")]
    public string Args { get; set; }
}
