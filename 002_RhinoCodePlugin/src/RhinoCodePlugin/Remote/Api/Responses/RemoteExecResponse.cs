using System;
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses
{
    /// <summary>
    /// JobId is a new lowercase GUID made at construction and has no setter.
    /// </summary>
    class RemoteExecResponse : RemoteResponse
    {
        public override string GetTypeTag()
        {
            return "exec";
        }

        [JsonPropertyName("jobId")]
        public string JobId { get; } = Guid.NewGuid().ToString().ToLower();
    }
}
