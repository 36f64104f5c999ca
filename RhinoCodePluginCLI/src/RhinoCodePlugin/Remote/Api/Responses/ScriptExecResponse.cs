/*
 * Reply to a script request; it inherits a job id from the execution response base.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses
{
    class ScriptExecResponse : RemoteExecResponse
    {
        public override string GetTypeTag()
        {
            return "script";
        }
    }
}
