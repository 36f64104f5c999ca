/*
 * Asks a server for its status; the request carries no fields beyond its tag and meta.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Requests
{
    class RhinoStatusGetRequest : RemoteRequest
    {
        public override string GetTypeTag()
        {
            return "status";
        }
    }
}
