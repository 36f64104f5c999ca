/*
 * Reply tagged "error" that carries an exception's message and stack trace. The pipe client builds
 * one locally when a post fails.
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses
{
    internal class ErrorResponse : RemoteResponse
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
