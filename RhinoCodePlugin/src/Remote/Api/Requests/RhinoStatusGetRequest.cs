/*
 * Request with the type tag "status" and no fields of its own.
 */
namespace RhinoCodePlugin.Remote.Api.Requests
{
    internal class RhinoStatusGetRequest : RemoteRequest
    {
        public override string GetTypeTag() => "status";
    }
}
