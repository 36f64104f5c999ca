using System;
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses
{
    /// <summary>
    /// JobId is a new lowercase GUID made at construction; reading a response sets the one that was sent.
    /// </summary>
    class RemoteExecResponse : RemoteResponse
    {
        public override string GetTypeTag()
        {
            return "exec";
        }

        [JsonPropertyName("jobId")]
        public string JobId { get; set; } = Guid.NewGuid().ToString().ToLower();
    }
}
