/*
 * Base of every reply read from the pipe, using the same "$type" and "$meta" framing as requests.
 * Serialize omits null properties. Deserialize reads the tag and version first, then parses the
 * payload again as the concrete response type.
 */
using RhinoCodePlugin.Remote.Api.Responses;

using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api
{
    abstract class RemoteResponse
    {
        [JsonPropertyName("$type")]
        public string RequestType
        {
            get
            {
                return GetTypeTag();
            }
        }

        [JsonPropertyName("$meta")]
        public Meta Meta { get; } = new Meta();

        public abstract string GetTypeTag();

        public virtual string Serialize()
        {
            // With WhenWritingNull, an ErrorResponse whose StackTrace is null is written without a
            // "stackTrace" key at all.
            return JsonSerializer.Serialize(this, GetType(), options: new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            });
        }

        public static RemoteResponse Deserialize(string payload)
        {
            // When "$meta" is absent, the default Meta applies and the payload is read as version
            // "1.0".
            var typeData = JsonSerializer.Deserialize<ResponseTypeData>(payload);

            if (typeData.Meta.Version == "1.0")
            {
                // Only "status" and "script" are mapped. Any other tag, including "error" and
                // "exec", falls through to the null return below.
                switch (typeData.ResponseType)
                {
                    case "status":
                        return JsonSerializer.Deserialize<RhinoStatusResponse>(payload);
                    case "script":
                        return JsonSerializer.Deserialize<ScriptExecResponse>(payload);
                }
            }
            else
            {
                throw new Exception("Unknown response version");
            }

            return null;
        }

        /// <summary>
        /// Holds just the tag and meta with setters, so the routing keys can be read without
        /// knowing the concrete type.
        /// </summary>
        class ResponseTypeData
        {
            [JsonPropertyName("$type")]
            public string ResponseType { get; set; }

            [JsonPropertyName("$meta")]
            public Meta Meta { get; set; } = new Meta();
        }
    }
}
