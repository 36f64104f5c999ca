/*
 * Mirrors the request framing for replies. Each response serializes with its "$meta" block and
 * "$type" tag. Deserialize reads the version and tag first, then parses the same payload as the
 * matching response class.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using RhinoCodePlugin.Remote.Api.Responses;

namespace RhinoCodePlugin.Remote.Api
{
    internal abstract class RemoteResponse
    {
        [JsonPropertyName("$meta")]
        public Meta Meta { get; } = new Meta();

        [JsonPropertyName("$type")]
        public string RequestType => GetTypeTag();

        public abstract string GetTypeTag();

        public virtual string Serialize()
        {
            // Null properties are left out, so an ErrorResponse whose StackTrace is null is
            // written without a "stackTrace" field.
            return JsonSerializer.Serialize(this, this.GetType(), new JsonSerializerOptions()
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            });
        }

        public static RemoteResponse Deserialize(string payload)
        {
            var responseType = JsonSerializer.Deserialize<ResponseTypeData>(payload);
            if (responseType.Meta.Version == "1.0")
            {
                switch (responseType.ResponseType)
                {
                    case "status":
                        return JsonSerializer.Deserialize<RhinoStatusResponse>(payload);
                    case "script":
                        return JsonSerializer.Deserialize<ScriptExecResponse>(payload);
                }
                // Only "status" and "script" are mapped, so tags such as "error" or "exec" come
                // back as null.
                return null;
            }
            throw new Exception("Unknown response version");
        }

        private class ResponseTypeData
        {
            [JsonPropertyName("$meta")]
            public Meta Meta { get; set; } = new Meta();

            [JsonPropertyName("$type")]
            public string ResponseType { get; set; }
        }
    }
}
