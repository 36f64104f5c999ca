/*
 * Reply tagged "exec" that hands back a job identifier.
 */
using System;
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses
{
    internal class RemoteExecResponse : RemoteResponse
    {
        public override string GetTypeTag()
        {
            return "exec";
        }

        [JsonPropertyName("jobId")]
        public string JobId { get; set; } = Guid.NewGuid().ToString().ToLower();
    }
}
