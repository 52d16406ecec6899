using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GarvoMex.Snippets;

[JsonSourceGenerationOptions(
    Converters = [typeof(SnippetConverter)],
    PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase,
    WriteIndented = true)]
[JsonSerializable(typeof(Dictionary<string, Snippet>))]
internal partial class SnippetJsonSerializerContext : JsonSerializerContext
{
}
