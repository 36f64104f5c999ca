/*
 * Status entry for a document, with its title and location serialized as "title" and "location".
 */
using System.Text.Json.Serialization;

namespace RhinoCodePlugin.Remote.Api.Responses;

class RhinoStatusDocument
{
    [JsonPropertyName("title")]
    public string Title { get; set; }

    [JsonPropertyName("location")]
    public string Location { get; set; }
}
