/*
 * Converts a folder of PowerShell scripts in the app data path into a single snippets file in that
 * path. Each top-level .ps1 file becomes a snippet named after the file. The snippets are written
 * first, and only then is the folder renamed with a leading underscore, which makes later calls
 * return at once. Any failure is logged instead of thrown, which leaves the folder in place so
 * that the next call tries again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using SelraTix.Commons;
using SelraTix.Logging;

namespace GarvoMex.Snippets;

internal class SnippetsMigration
{
    private readonly string _psadtActionsDirectory;
    private readonly string _postMigrationDirectory;
    private readonly string _snippetsPath;


    public SnippetsMigration(string appDataPath)
    {
        _psadtActionsDirectory = Path.Combine(appDataPath, "PSADT Actions");
        _postMigrationDirectory = Path.Combine(appDataPath, "_PSADT Actions");
        _snippetsPath = Path.Combine(appDataPath, "psadt.code-snippets");
    }


    public async Task Migrate()
    {
        // Either there is nothing to migrate, or an earlier migration already renamed the folder.
        if (!Directory.Exists(_psadtActionsDirectory))
        {
            return;
        }
        try
        {
            IDictionary<string, Snippet> snippets = new Dictionary<string, Snippet>();

            // Get all existing PS1 from actions directory to dictionary of snippets
            List<string>? actions = Directory
                                       .EnumerateFiles(_psadtActionsDirectory, "*.ps1", SearchOption.TopDirectoryOnly)
                                       .ToList();
            foreach (var action in actions)
            {
                var actionName = Path.GetFileNameWithoutExtension(action);
                var script = File.ReadAllText(action);
                if (script.IsNotEmpty())
                {
                    // The prefix is lowercased with spaces turned into hyphens, so "Install App"
                    // gives "install-app". Each dollar sign in the body is escaped with a
                    // backslash, and the body is split into lines on Environment.NewLine.
                    snippets[actionName] = new Snippet
                    {
                        Prefix = new[]{actionName.ToLower().Replace(" ", "-")},
                        Description = new [] { "-" },
                        Body = script.Replace("$", "\\$").Split(Environment.NewLine),
                    };
                }
            }

            // Create new action snippets from the dictionary
            await using FileStream fs = File.Create(_snippetsPath);
            await JsonSerializer.SerializeAsync(
                fs,
                snippets,
                SnippetJsonSerializerContext.Default.DictionaryStringSnippet);

            // It worked - mark as migrated
            Directory.Move(_psadtActionsDirectory, _postMigrationDirectory);
        }
        catch (Exception e)
        {
            Logger.Error("PSADT actions migration to snippets failed: ", e);
        }
    }
}
