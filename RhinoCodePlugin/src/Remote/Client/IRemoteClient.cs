/*
 * Asynchronous client contract that queries a Rhino instance's status, lists instances, and posts
 * a script for execution, each returning a response object.
 */
using RhinoCodePlugin.Remote.Api.Requests;
using RhinoCodePlugin.Remote.Api.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RhinoCodePlugin.Remote.Client
{
  interface IRemoteClient
  {
    Task<RhinoStatusResponse> GetStatusAsync();
    Task<IEnumerable<RhinoStatusResponse>> GetInstances();
    Task<ScriptExecResponse> PostExecuteScriptAsync(ScriptExecRequest script);
  }
}
