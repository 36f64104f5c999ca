/*
 * Execution response whose type tag is "script".
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses;

class ScriptExecResponse : RemoteExecResponse
{
    public override string GetTypeTag() => "script";
}
