/*
 * Base for execution requests, tagging them "exec" unless a subclass overrides it.
 */
namespace RhinoCodePlugin.Remote.Api.Requests;

abstract class RemoteExecRequest : RemoteRequest
{
    public override string GetTypeTag() => "exec";
}
