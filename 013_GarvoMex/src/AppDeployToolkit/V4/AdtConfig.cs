/*
 * Edits a PowerShell data file as plain text while using the PowerShell parser to locate values.
 * Every lookup re-parses _text, takes its first hashtable as the root and finds a section and then
 * a key, ignoring case. Each property passes its own name through CallerMemberName; Locate turns
 * that name into a section and key, and the Get and Set helpers read or rewrite that entry. Writes
 * splice literal text over a value's extent or insert new lines, so _text is the only state and
 * every edit is visible to the next parse. ConsolidateWith fills gaps from another file, and Save
 * writes the text out.
 */
using System.Management.Automation.Language;
using System.Runtime.CompilerServices;

namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// One config.psd1 file: a hashtable of sections (Assets, MSI, Toolkit, UI) holding the options.
    /// An option named Section_Key (Toolkit_LogPath) is the Key entry of the Section hashtable; the UI
    /// options keep their v3 names (ShowBalloonNotifications is UI.BalloonNotifications). A value is
    /// replaced in place, so the rest of the file keeps its text; a missing entry is added at the end
    /// of its section. A missing file reads as empty and is created on save.
    /// </summary>
    internal class AdtConfig
    {
        /// <summary>
        /// Properties listed here live under UI with a different key; every other property splits
        /// at its first underscore, so UI_BalloonTitle still maps to UI.BalloonTitle.
        /// </summary>
        private static readonly Dictionary<string, string> UiOptions = new()
        {
            [nameof(ShowBalloonNotifications)] = "BalloonNotifications",
            [nameof(InstallationDefer_ExitCode)] = "DeferExitCode",
            [nameof(InstallationPrompt_PersistInterval)] = "DefaultPromptPersistInterval",
            [nameof(InstallationPromptToSave_Timeout)] = "PromptToSaveTimeout",
            [nameof(InstallationRestartPrompt_PersistInterval)] = "RestartPromptPersistInterval",
            [nameof(InstallationUI_ExitCode)] = "DefaultExitCode",
            [nameof(InstallationUI_LanguageOverride)] = "LanguageOverride",
            [nameof(InstallationUI_Timeout)] = "DefaultTimeout",
            [nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluation)] = "DynamicProcessEvaluation",
            [nameof(InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval)] = "DynamicProcessEvaluationInterval"
        };

        /// <summary>
        /// Null when no file was read; it stays null until the first write and makes Save do
        /// nothing.
        /// </summary>
        private string _text;

        public AdtConfig(string path)
        {
            _text = File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// Comes from the toolkit copy in the default toolkit directory, not from this file, and is
        /// null when no version can be read there.
        /// </summary>
        public string LatestVersion => AppDeployToolkitProject.ReadVersion(new AdtV4FilesAndFolders().DefaultToolkitDirectory, AdtVersion.V4)?.ToString();

        public string Assets_Logo { get => GetString(); set => SetString(value); }
        public string Assets_LogoDark { get => GetString(); set => SetString(value); }
        public string Assets_Banner { get => GetString(); set => SetString(value); }
        public string Toolkit_CachePath { get => GetString(); set => SetString(value); }
        public bool Toolkit_CompressLogs { get => GetBool(); set => SetBool(value); }
        public string Toolkit_CompanyName { get => GetString(); set => SetString(value); }
        public bool Toolkit_LogAppend { get => GetBool(); set => SetBool(value); }
        public bool Toolkit_LogDebugMessage { get => GetBool(); set => SetBool(value); }
        public int Toolkit_LogMaxHistory { get => GetInt(); set => SetInt(value); }
        public int Toolkit_LogMaxSize { get => GetInt(); set => SetInt(value); }
        public string Toolkit_LogPath { get => GetString(); set => SetString(value); }
        public string Toolkit_LogPathNoAdminRights { get => GetString(); set => SetString(value); }
        public string Toolkit_LogStyle { get => GetString(); set => SetString(value); }
        public bool Toolkit_LogWriteToHost { get => GetBool(); set => SetBool(value); }
        public string Toolkit_RegPath { get => GetString(); set => SetString(value); }
        public string Toolkit_RegPathNoAdminRights { get => GetString(); set => SetString(value); }
        public bool Toolkit_RequireAdmin { get => GetBool(); set => SetBool(value); }
        public string Toolkit_TempPath { get => GetString(); set => SetString(value); }
        public string Toolkit_TempPathNoAdminRights { get => GetString(); set => SetString(value); }
        public bool Toolkit_UseRobocopy { get => GetBool(); set => SetBool(value); }
        public bool Toolkit_OobeDetection { get => GetBool(); set => SetBool(value); }
        public bool Toolkit_SessionDetection { get => GetBool(); set => SetBool(value); }
        public string MSI_InstallParams { get => GetString(); set => SetString(value); }
        public string MSI_LoggingOptions { get => GetString(); set => SetString(value); }
        public string MSI_LogPath { get => GetString(); set => SetString(value); }
        public string MSI_LogPathNoAdminRights { get => GetString(); set => SetString(value); }
        public int MSI_MutexWaitTime { get => GetInt(); set => SetInt(value); }
        public string MSI_SilentParams { get => GetString(); set => SetString(value); }
        public string MSI_UninstallParams { get => GetString(); set => SetString(value); }
        public bool ShowBalloonNotifications { get => GetBool(); set => SetBool(value); }
        public int InstallationDefer_ExitCode { get => GetInt(); set => SetInt(value); }
        public int InstallationPrompt_PersistInterval { get => GetInt(); set => SetInt(value); }
        public int InstallationPromptToSave_Timeout { get => GetInt(); set => SetInt(value); }
        public int InstallationRestartPrompt_PersistInterval { get => GetInt(); set => SetInt(value); }
        public int InstallationUI_ExitCode { get => GetInt(); set => SetInt(value); }
        public string InstallationUI_LanguageOverride { get => GetString(); set => SetString(value); }
        public int InstallationUI_Timeout { get => GetInt(); set => SetInt(value); }
        public bool InstallationWelcomePrompt_DynamicRunningProcessEvaluation { get => GetBool(); set => SetBool(value); }
        public int InstallationWelcomePrompt_DynamicRunningProcessEvaluationInterval { get => GetInt(); set => SetInt(value); }
        public string UI_BalloonTitle { get => GetString(); set => SetString(value); }
        public string UI_DialogStyle { get => GetString(); set => SetString(value); }
        public string UI_FluentAccentColor { get => GetString(); set => SetString(value); }

        /// <summary>
        /// Takes a property name, not a section and key; it goes through Locate like the getters
        /// do.
        /// </summary>
        public bool IsToolkitOptionPresent(string option) => Find(option) != null;

        /// <summary>
        /// Adds the entries of the other file that this one lacks, with the other file's values.
        /// </summary>
        public void ConsolidateWith(AdtConfig other)
        {
            // A missing or unparsable other file gives no sections; sections that are not
            // hashtables are skipped, and entries this file already has keep their own values.
            foreach (var section in other.Root()?.KeyValuePairs ?? [])
            {
                if (Value(section.Item2) is not HashtableAst entries)
                    continue;
                foreach (var entry in entries.KeyValuePairs)
                {
                    string sectionName = Key(section.Item1), key = Key(entry.Item1);
                    // The other file's value is copied as its source text, or as $null when that
                    // value is not a plain expression.
                    if (Find(sectionName, key) == null)
                        SetLiteral(sectionName, key, Value(entry.Item2)?.Extent.Text ?? "$null");
                }
            }
        }

        /// <summary>
        /// Writes the file to Config\config.psd1 under the project folder.
        /// </summary>
        public void Save(string targetDirPath, bool saveAsTemplate)
        {
            // With no file read and nothing set there is no text, so no file is created.
            if (_text == null)
                return;
            string path = Path.Combine(targetDirPath, "Config", "config.psd1");
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, _text);
        }

        /// <summary>
        /// Plain and expandable strings give their string content, $null gives null, and any other
        /// expression gives its source text, so a number 5 reads as "5"; a missing entry reads as
        /// null.
        /// </summary>
        private string GetString([CallerMemberName] string option = null) => Find(option) switch
        {
            StringConstantExpressionAst text => text.Value,
            ExpandableStringExpressionAst text => text.Value,
            VariableExpressionAst variable when variable.VariablePath.UserPath.Equals("null", StringComparison.OrdinalIgnoreCase) => null,
            ExpressionAst expression => expression.Extent.Text,
            _ => null
        };

        /// <summary>
        /// Only the variable $true, in any case, reads as true; a missing entry, $false or a quoted
        /// 'true' all read as false.
        /// </summary>
        private bool GetBool([CallerMemberName] string option = null) =>
            Find(option) is VariableExpressionAst variable && variable.VariablePath.UserPath.Equals("true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The value's source text must parse as an integer; a missing entry or a quoted '10' reads
        /// as 0.
        /// </summary>
        private int GetInt([CallerMemberName] string option = null) =>
            int.TryParse(Find(option)?.Extent.Text, out int value) ? value : 0;

        private void SetString(string value, [CallerMemberName] string option = null)
        {
            // A present entry with the same value is left alone, so reading and saving unchanged
            // options does not touch the text; null is written as $null, any other value as a
            // single-quoted literal.
            if (!IsToolkitOptionPresent(option) || GetString(option) != value)
                SetLiteral(option, value == null ? "$null" : "'" + ScriptUtils.EscapeString(value, "'") + "'");
        }

        private void SetBool(bool value, [CallerMemberName] string option = null)
        {
            // Writes only when the entry is missing or differs, as a bare $true or $false.
            if (!IsToolkitOptionPresent(option) || GetBool(option) != value)
                SetLiteral(option, value ? "$true" : "$false");
        }

        private void SetInt(int value, [CallerMemberName] string option = null)
        {
            // Writes only when the entry is missing or differs, as a bare integer literal.
            if (!IsToolkitOptionPresent(option) || GetInt(option) != value)
                SetLiteral(option, value.ToString());
        }

        private static (string Section, string Key) Locate(string option)
        {
            if (UiOptions.TryGetValue(option, out string key))
                return ("UI", key);
            // Toolkit_LogPath gives ("Toolkit", "LogPath") and MSI_LogPathNoAdminRights gives
            // ("MSI", "LogPathNoAdminRights"); a name with no underscore that is not in UiOptions
            // makes the range throw.
            int separator = option.IndexOf('_');
            return (option[..separator], option[(separator + 1)..]);
        }

        private ExpressionAst Find(string option)
        {
            var (section, key) = Locate(option);
            return Find(section, key);
        }

        /// <summary>
        /// Returns null when the section is missing or is not a hashtable, as well as when the key
        /// is missing.
        /// </summary>
        private ExpressionAst Find(string section, string key) =>
            Entry(Entry(Root(), section) as HashtableAst, key);

        private void SetLiteral(string option, string literal)
        {
            var (section, key) = Locate(option);
            SetLiteral(section, key, literal);
        }

        private void SetLiteral(string section, string key, string literal)
        {
            // A file that did not exist starts as an empty hashtable so that Root finds something
            // to insert into.
            _text ??= "@{" + Environment.NewLine + "}" + Environment.NewLine;
            ExpressionAst current = Find(section, key);
            if (current != null)
            {
                // The offsets come from the parse done by Find just above, so only the old value's
                // characters are replaced and comments and layout elsewhere stay as they were.
                _text = _text[..current.Extent.StartOffset] + literal + _text[current.Extent.EndOffset..];
            }
            else if (Entry(Root(), section) is HashtableAst table)
            {
                Insert(table, key + " = " + literal);
            }
            else
            {
                string nl = Environment.NewLine;
                // A missing section is added to the root with its first entry already inside;
                // Insert indents both the section and its entry.
                Insert(Root(), section + " = @{" + nl + "    " + key + " = " + literal + nl + "}");
            }
        }

        /// <summary>
        /// Inserts an entry before the closing brace of a hashtable, one level deeper than the brace.
        /// </summary>
        private void Insert(HashtableAst table, string entry)
        {
            // EndOffset is one past the closing brace, so this is the brace's own index; the
            // backward search starts before it to find the start of the brace's line.
            int brace = table.Extent.EndOffset - 1;
            int lineStart = _text.LastIndexOf('\n', brace - 1) + 1;
            string indent = _text[lineStart..brace];
            // When the brace shares its line with other text, as in "@{ A = 1 }", the entry goes
            // on a new line straight before the brace with no base indent.
            if (!string.IsNullOrWhiteSpace(indent))
            {
                lineStart = brace;
                indent = string.Empty;
                entry = Environment.NewLine + entry;
            }

            string nl = Environment.NewLine;
            // Every line of the entry gets the brace's indent plus four spaces, and blank lines
            // stay blank; a brace line "    }" gives entries an eight-space indent.
            string lines = string.Concat(ScriptUtils.ReadLines(entry).Select(line => line.Length > 0 ? indent + "    " + line + nl : nl));
            _text = _text[..lineStart] + lines + _text[lineStart..];
        }

        /// <summary>
        /// Parse errors are ignored; the search takes the first hashtable it meets, which for a
        /// normal file is the outer @{ }, and the text is parsed again on every call.
        /// </summary>
        private HashtableAst Root() =>
            _text == null ? null : Parser.ParseInput(_text, out _, out _).Find(ast => ast is HashtableAst, true) as HashtableAst;

        /// <summary>
        /// Takes the first pair whose key matches ignoring case; a null table gives null.
        /// </summary>
        private static ExpressionAst Entry(HashtableAst table, string key) =>
            Value(table?.KeyValuePairs.FirstOrDefault(pair => Key(pair.Item1).Equals(key, StringComparison.OrdinalIgnoreCase))?.Item2);

        /// <summary>
        /// Bare and quoted keys both give their name; any other key expression is compared by its
        /// source text.
        /// </summary>
        private static string Key(ExpressionAst key) => key is StringConstantExpressionAst text ? text.Value : key.Extent.Text;

        /// <summary>
        /// Gives a value only when the statement is a pipeline made of one pure expression;
        /// anything else counts as missing.
        /// </summary>
        private static ExpressionAst Value(StatementAst statement) => (statement as PipelineAst)?.GetPureExpression();
    }
}
