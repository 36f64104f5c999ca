/*
 * Server contract with a Start and Stop lifecycle that answers status requests and runs posted
 * scripts and remote jobs, returning a response for each.
 */
using RhinoCodePlugin.Remote.Api.Requests;
using RhinoCodePlugin.Remote.Api.Responses;

namespace RhinoCodePlugin.Remote.Server
{
  interface IRemoteServer
  {
    void Start();
    void Stop();

    RhinoStatusResponse GetStatus(RhinoStatusGetRequest status);
    ScriptExecResponse PostExecuteScript(ScriptExecRequest script);
    RemoteExecResponse PostJob(RemoteExecRequest job);
  }
}
