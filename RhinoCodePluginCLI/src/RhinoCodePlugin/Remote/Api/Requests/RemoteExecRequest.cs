/*
 * Intermediate base for execution requests; its "exec" tag is overridden by each concrete
 * subclass.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Requests
{
    abstract class RemoteExecRequest : RemoteRequest
    {
        public override string GetTypeTag()
        {
            return "exec";
        }
    }
}
