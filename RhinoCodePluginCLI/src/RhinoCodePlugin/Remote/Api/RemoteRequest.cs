/*
 * Base of every request sent over the pipe. Each message is one JSON object whose "$type" key
 * comes from the subclass's GetTypeTag and whose "$meta" key holds the protocol version.
 * Deserialize reads those two keys first, then parses the same payload again as the concrete
 * request type that the tag selects.
 */
using RhinoCodePlugin.Remote.Api.Requests;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api
{
    abstract class RemoteRequest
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
            // Serializing with the runtime type includes the subclass's own properties, such as a
            // script request's "location", rather than only the base members.
            return JsonSerializer.Serialize(this, GetType());
        }

        public static RemoteRequest Deserialize(string payload)
        {
            // A payload with no "$meta" key keeps the default Meta, so it is treated as version
            // "1.0".
            var typeData = JsonSerializer.Deserialize<RequestTypeData>(payload);

            if (typeData.Meta.Version == "1.0")
            {
                switch (typeData.RequestType)
                {
                    case "status":
                        return JsonSerializer.Deserialize<RhinoStatusGetRequest>(payload);
                    case "script":
                        return JsonSerializer.Deserialize<ScriptExecRequest>(payload);
                    case "command":
                        return JsonSerializer.Deserialize<CommandExecRequest>(payload);
                }
            }
            else
            {
                throw new Exception("Unknown request version");
            }

            // Tags other than "status", "script" and "command" reach this line and yield null, not
            // an exception.
            return null;
        }

        /// <summary>
        /// Gives the two routing keys settable properties so they can be read before the concrete
        /// request type is known.
        /// </summary>
        class RequestTypeData
        {
            [JsonPropertyName("$type")]
            public string RequestType { get; set; }

            [JsonPropertyName("$meta")]
            public Meta Meta { get; set; } = new Meta();
        }
    }
}
