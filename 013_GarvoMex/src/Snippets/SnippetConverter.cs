/*
 * Converts Snippet to and from JSON where prefix, description and body may each be one string or a
 * string array. Read normalizes either form to a string array; Write emits one value as a plain
 * string and several as an array, so Name and Source are never written.
 */
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GarvoMex.Snippets;

class SnippetConverter : JsonConverter<Snippet>
{
    public override Snippet Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var doc = JsonDocument.ParseValue(ref reader);
        var jsonRootElement = doc.RootElement;

        return new Snippet
               {
                   Prefix              = ReadStringOrArray(jsonRootElement, "prefix"),
                   Description         = ReadStringOrArray(jsonRootElement, "description"),
                   Body                = ReadStringOrArray(jsonRootElement, "body")
               };
    }

    private static string[] ReadStringOrArray(JsonElement jsonRootElement, string propertyName)
    {
        // A missing property yields null, not an empty array; Write likewise omits null and empty
        // arrays, so both read back as null.
        if (!jsonRootElement.TryGetProperty(propertyName, out var property))
            return default;

        // Any kind other than an array goes through GetString, so a string becomes a one-element
        // array and a number or object throws InvalidOperationException.
        if (property.ValueKind == System.Text.Json.JsonValueKind.Array)
            return property.EnumerateArray().Select(element => element.GetString()).ToArray();
        else
            return [property.GetString()];
    }

    public override void Write(Utf8JsonWriter writer, Snippet value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();

        WriteStringOrArray(writer, "prefix", value.Prefix);
        WriteStringOrArray(writer, "description", value.Description);
        WriteStringOrArray(writer, "body", value.Body);

        writer.WriteEndObject();
    }

    private static void WriteStringOrArray(Utf8JsonWriter writer, string propertyName, string[] values)
    {
        if (values == null || values.Length == 0)
            return;

        else if (values.Length == 1)
            writer.WriteString(propertyName, values[0]);

        else
        {
            writer.WriteStartArray(propertyName);
            foreach (string value in values)
                writer.WriteStringValue(value);
            writer.WriteEndArray();
        }
    }
}
