/*
 * Reply tagged "error". The pipe client builds one locally from a caught exception's message and
 * stack trace.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses
{
    class ErrorResponse : RemoteResponse
    {
        public override string GetTypeTag()
        {
            return "error";
        }

        [JsonPropertyName("message")]
        public string Message { get; set; }

        [JsonPropertyName("stackTrace")]
        public string StackTrace { get; set; }
    }
}
