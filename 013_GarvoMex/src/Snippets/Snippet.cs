/*
 * Holds a snippet's prefix, description and body as string arrays; Name and Source stay out of
 * JSON.
 */
using System.Text.Json.Serialization;

namespace GarvoMex.Snippets;

class Snippet
{
    public string[] Prefix      { get; set; }
    public string[] Description { get; set; }
    public string[] Body        { get; set; }

    [JsonIgnore]
    public string         Name   { get; set; }
    [JsonIgnore]
    public SnippetSource  Source { get; set; }
}
