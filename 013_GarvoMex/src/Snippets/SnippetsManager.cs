/*
 * Loads code snippets from an app JSON file and a per-user JSON file, whose path has environment
 * variables expanded, and tags each snippet with its name and source. It merges the two sets so
 * that a user entry replaces an app entry with the same name. Callers can get the merged set as a
 * list or as indented camel-case JSON, or get one source alone. Saving writes back only the
 * user-sourced snippets, so this class never changes the app file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SelraTix.Commons;
using GarvoMex.Snippets;

namespace GarvoMex.Snippets;

internal class SnippetsManager
{
    private readonly MwAppSettings _mwAppSettings;

    public SnippetsManager(MwAppSettings mwAppSettings)
    {
        _mwAppSettings = mwAppSettings;
    }

    public List<Snippet> Read()
    {
        Dictionary<string, Snippet>? appSnippets = Read(
            _mwAppSettings.AppSnippetsFile,
            SnippetSource.App);
        Dictionary<string, Snippet>? userSnippets = Read(
            _mwAppSettings.UserSnippetsFile.ExpandEnvVars(),
            SnippetSource.User);

        return Merge(appSnippets, userSnippets)
            .Select(entry => entry.Value)
            .ToList();
    }

    /// <summary>
    /// Any source other than User falls back to the app file.
    /// </summary>
    public List<Snippet> Read(SnippetSource snippetSource)
    {
        return snippetSource == SnippetSource.User
            ? Read(_mwAppSettings.UserSnippetsFile.ExpandEnvVars(), SnippetSource.User)
                .Select(entry => entry.Value)
                .ToList()
            : Read(_mwAppSettings.AppSnippetsFile, SnippetSource.App)
                .Select(entry => entry.Value)
                .ToList();
    }

    public string ReadJson()
    {
        Dictionary<string, Snippet>? appSnippets = Read(
            _mwAppSettings.AppSnippetsFile,
            SnippetSource.App);

        Dictionary<string, Snippet>? userSnippets = Read(
            _mwAppSettings.UserSnippetsFile.ExpandEnvVars(),
            SnippetSource.User);

        Dictionary<string, Snippet>? merged = Merge(appSnippets, userSnippets);

        return JsonSerializer.Serialize(merged,
            SnippetJsonSerializerContext.Default.DictionaryStringSnippet);
    }

    /// <summary>
    /// Only snippets marked User are kept, keyed by name, and two of them with the same name make
    /// ToDictionary throw. File.Create replaces the whole user file, so any user snippet left out
    /// of the list is gone afterwards.
    /// </summary>
    public void Write(List<Snippet> snippets)
    {
        Dictionary<string, Snippet>? userSnippets = snippets
            .Where(snippet => snippet.Source == SnippetSource.User)
            .ToDictionary(
                snippet => snippet.Name,
                snippet => snippet);

        using FileStream fs = File.Create(_mwAppSettings.UserSnippetsFile.ExpandEnvVars());
        JsonSerializer.Serialize(
            fs,
            userSnippets,
            SnippetJsonSerializerContext.Default.DictionaryStringSnippet);
    }

    /// <summary>
    /// A missing file yields an empty dictionary, not an error. After deserializing, each entry
    /// gets its Name from its JSON key and its Source from the caller, so every returned snippet
    /// carries both.
    /// </summary>
    private static Dictionary<string, Snippet> Read(string path, SnippetSource source)
    {
        if (!File.Exists(path))
        {
            return new Dictionary<string, Snippet>();
        }

        using FileStream fs = File.OpenRead(path);

        Dictionary<string, Snippet> snippetDictionary = JsonSerializer.Deserialize(
            fs,
            SnippetJsonSerializerContext.Default.DictionaryStringSnippet)!;

        foreach (KeyValuePair<string, Snippet> item in snippetDictionary)
        {
            item.Value.Name = item.Key;
            item.Value.Source = source;
        }

        return snippetDictionary;
    }

    /// <summary>
    /// Concatenates the dictionaries in argument order and keeps the last value for each key, so
    /// later arguments win. For example, app {a:A1} and user {a:U1, b:B} give {a:U1, b:B}.
    /// </summary>
    private static Dictionary<string, Snippet> Merge(params Dictionary<string, Snippet>[] snippets)
    {
        IEnumerable<KeyValuePair<string, Snippet>> merged = [];
        foreach (Dictionary<string, Snippet> sourceSnippets in snippets)
        {
            merged = merged.Concat(sourceSnippets);
        }

        return merged.ToLookup(entry => entry.Key, entry => entry.Value)
            .ToDictionary(lookup => lookup.Key, lookup => lookup.Last());
    }
}
