/*
 * Defines the base class and JSON framing for requests sent over the pipe. Each request writes its
 * own properties plus a "$meta" version block and a "$type" tag taken from GetTypeTag. Deserialize
 * reads those two fields first to pick the concrete type, then parses the same payload again as
 * that type.
 */
namespace RhinoCodePlugin.Remote.Api
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    using RhinoCodePlugin.Remote.Api.Requests;

    internal class Meta
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = "1.0";
    }

    internal abstract class RemoteRequest
    {
        [JsonPropertyName("$meta")]
        public Meta Meta { get; } = new Meta();

        [JsonPropertyName("$type")]
        public string RequestType => GetTypeTag();

        public abstract string GetTypeTag();

        /// <summary>
        /// Serializing with the runtime type writes the derived request's own properties, not only
        /// those of this base.
        /// </summary>
        public virtual string Serialize()
        {
            return JsonSerializer.Serialize(this, this.GetType(), (JsonSerializerOptions)null);
        }

        public static RemoteRequest Deserialize(string payload)
        {
            // This first pass reads only $meta and $type. A payload without "$meta" keeps the
            // default Meta and so counts as version 1.0.
            var requestType = JsonSerializer.Deserialize<RequestTypeData>(payload);
            if (requestType.Meta.Version == "1.0")
            {
                switch (requestType.RequestType)
                {
                    case "status":
                        return JsonSerializer.Deserialize<RhinoStatusGetRequest>(payload);
                    case "script":
                        return JsonSerializer.Deserialize<ScriptExecRequest>(payload);
                    case "command":
                        return JsonSerializer.Deserialize<CommandExecRequest>(payload);
                }
                // An unknown tag, e.g. "$type":"foo", gives null, while a version such as "2.0"
                // throws.
                return null;
            }
            throw new Exception("Unknown request version");
        }

        private class RequestTypeData
        {
            [JsonPropertyName("$meta")]
            public Meta Meta { get; set; } = new Meta();

            [JsonPropertyName("$type")]
            public string RequestType { get; set; }
        }
    }
}
