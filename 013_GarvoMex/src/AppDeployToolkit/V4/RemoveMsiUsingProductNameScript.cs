/*
 * Reads and writes the v4 upgrade action that uninstalls MSI applications by product name, with an
 * optional filter script. The constructor cuts the -FilterScript block off the
 * Uninstall-ADTApplication line, reads the plain arguments from the rest, then hands the block to
 * ReadFilters. ReadFilters either turns the block into a Filters list or keeps it as FiltersText
 * with FiltersEditingMode set to Advanced. BuildBody writes the plain arguments and then the
 * script that BuildFilterScript produces for the current mode.
 */
using System.Text.RegularExpressions;
using SelraTix.Commons;
using static GarvoMex.AppDeployToolkit.V4.RemoveMsiUsingProductNameFilterScript;

namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// v4 region: $productName, then Uninstall-ADTApplication -Name $productName -ApplicationType MSI
    /// [-NameMatch 'Exact'] [-AdditionalArgumentList "..."] [-ErrorAction SilentlyContinue] [-FilterScript { ... }].
    /// A filter script made only of "$_.Property -operator value" conditions joined by -and reads
    /// as a list of filters (simple mode); any other script is kept as text (advanced mode).
    /// </summary>
    public class RemoveMsiUsingProductNameScript : AppDeployToolkit.RemoveMsiUsingProductNameScript, IRemoveMsiUsingProductNameScript
    {
        private const string Command = "Uninstall-ADTApplication";

        /// <summary>
        /// The greedy capture runs from the first brace after -FilterScript to a closing brace at
        /// the end of the line, so the block must be the last argument; BuildBody always writes it
        /// last.
        /// </summary>
        private static readonly Regex FilterScriptMatcher = new(@"\s-FilterScript\s+(\{.*\})\s*$");

        /// <summary>
        /// The whole block must be conditions joined by -and, the last one followed only by the
        /// closing brace, each with a single-quoted value ('' as an embedded quote) or $true or
        /// $false. "{ $_.Publisher -eq 'Foo' -and $_.Is64BitApplication -eq $true }" gives two
        /// captures in each group.
        /// </summary>
        private static readonly Regex SimpleFiltersMatcher = new(@"^\{\s*(?:\$_\.(?<p>\w+)\s+-(?<op>\w+)\s+(?<v>'(?:[^']|'')*'|\$true|\$false)\s*(?:-and\s+|(?=\}$)))+\}$", RegexOptions.IgnoreCase);

        /// <summary>
        /// BuildFilterScript maps match types to operators, and ReadFilters looks operators up
        /// among the values, so each operator must appear only once.
        /// </summary>
        private static readonly Dictionary<RemoveMsiUsingProductNameFilterMatchType, string> Operators = new()
        {
            [RemoveMsiUsingProductNameFilterMatchType.Equals] = "-eq",
            [RemoveMsiUsingProductNameFilterMatchType.NotEquals] = "-ne",
            [RemoveMsiUsingProductNameFilterMatchType.Like] = "-like",
            [RemoveMsiUsingProductNameFilterMatchType.NotLike] = "-notlike",
            [RemoveMsiUsingProductNameFilterMatchType.Match] = "-match",
            [RemoveMsiUsingProductNameFilterMatchType.NotMatch] = "-notmatch"
        };

        public RemoveMsiUsingProductNameScript(int level) : base(level)
        {
        }

        public RemoveMsiUsingProductNameScript(RegionFragment region) : base(region)
        {
            ProductName = ReadVariable("productName");
            string line = FindCommandLine(Command);
            // Groups[1] is empty when the line has no -FilterScript, which ReadFilters treats as
            // no filters.
            string filterScript = FilterScriptMatcher.Match(line).Groups[1].Value;
            // Removing the block keeps arguments inside it from being read as the command's own
            // -NameMatch, -AdditionalArgumentList or -ErrorAction.
            line = FilterScriptMatcher.Replace(line, string.Empty);
            // A missing or unknown -NameMatch value leaves NameMatchType null, and BuildBody then
            // omits the argument.
            NameMatchType = Enum.TryParse(Unquote(ScriptUtils.FindArgValue(line, "-NameMatch")), true, out RemoveMsiUsingProductNameMatchType matchType) ? matchType : null;
            Parameters = Unquote(ScriptUtils.FindArgValue(line, "-AdditionalArgumentList"));
            ContinueOnError = ScriptUtils.HasArg(line, "-ErrorAction");
            ReadFilters(filterScript);
            ValuesRead();
        }

        public RemoveMsiUsingProductNameMatchType? NameMatchType { get; set; }

        /// <summary>
        /// Stays Simple, the enum's first member, unless ReadFilters switches it to Advanced.
        /// </summary>
        public RemoveMsiUsingProductNameFiltersEditingMode FiltersEditingMode { get; set; }

        public List<RemoveMsiUsingProductNameFilterScript> Filters { get; set; } = [];

        public string FiltersText { get; set; }

        /// <summary>
        /// -ApplicationType MSI is always written; optional arguments appear only when set, and the
        /// filter script comes last, where FilterScriptMatcher expects it.
        /// </summary>
        protected override string BuildBody()
        {
            string command = $"{Command} -Name $productName -ApplicationType MSI";
            if (NameMatchType != null)
                command += $" -NameMatch '{NameMatchType}'";
            if (Parameters.IsNotEmpty())
                command += $" -AdditionalArgumentList {DoubleQuote(Parameters)}";
            if (ContinueOnError)
                command += " -ErrorAction SilentlyContinue";
            string filterScript = BuildFilterScript();
            if (filterScript.IsNotEmpty())
                command += $" -FilterScript {filterScript}";
            return string.Join(Environment.NewLine, $"$productName = {Quote(ProductName)}", command);
        }

        private string BuildFilterScript()
        {
            if (FiltersEditingMode == RemoveMsiUsingProductNameFiltersEditingMode.Advanced)
            {
                string text = FiltersText?.Trim();
                // Advanced text is trimmed and wrapped in braces when it lacks them, so
                // "$_.Publisher -eq 'X'" becomes "{ $_.Publisher -eq 'X' }"; empty text is
                // returned as it is.
                return text.IsEmpty() || text.StartsWith('{') ? text : "{ " + text + " }";
            }

            // Filters without a Property are dropped, a missing MatchType means -eq, and an
            // Is64BitApplication value is written bare because it holds $true or $false.
            var conditions = (Filters ?? []).Where(filter => filter.Property != null)
                .Select(filter => $"$_.{filter.Property} {Operators[filter.MatchType ?? RemoveMsiUsingProductNameFilterMatchType.Equals]} "
                                  + (filter.Property == RemoveMsiUsingProductNameFilterProperty.Is64BitApplication ? filter.Value : Quote(filter.Value)))
                .ToList();
            // Two filters give "{ $_.DisplayName -eq 'A' -and $_.Publisher -like 'B*' }"; none
            // gives null, and no -FilterScript is written.
            return conditions.Count == 0 ? null : "{ " + string.Join(" -and ", conditions) + " }";
        }

        private void ReadFilters(string filterScript)
        {
            // With no filter script the action keeps Simple mode and an empty Filters list.
            if (filterScript.IsEmpty())
                return;

            Match match = SimpleFiltersMatcher.Match(filterScript);
            var filters = new List<RemoveMsiUsingProductNameFilterScript>();
            // The loop stops at the first condition it cannot map, such as "$_.Foo -eq 'x'" or an
            // operator like -gt.
            for (int i = 0; match.Success && i < match.Groups["p"].Captures.Count; i++)
            {
                // Operators are lowercased because the dictionary holds lowercase text while the
                // matcher ignores case.
                string op = "-" + match.Groups["op"].Captures[i].Value.ToLowerInvariant();
                if (!Enum.TryParse(match.Groups["p"].Captures[i].Value, true, out RemoveMsiUsingProductNameFilterProperty property) || !Operators.ContainsValue(op))
                    break;
                string value = match.Groups["v"].Captures[i].Value;
                filters.Add(new RemoveMsiUsingProductNameFilterScript
                {
                    Property = property,
                    MatchType = Operators.First(pair => pair.Value == op).Key,
                    Value = value.StartsWith('\'') ? Unquote(value) : value
                });
            }

            // Simple mode is used only when the matcher succeeded and every condition was mapped;
            // otherwise the block is kept verbatim as advanced text, so no condition is lost.
            if (match.Success && filters.Count == match.Groups["p"].Captures.Count)
            {
                Filters = filters;
            }
            else
            {
                FiltersEditingMode = RemoveMsiUsingProductNameFiltersEditingMode.Advanced;
                FiltersText = filterScript;
            }
        }

        /// <summary>
        /// Written into -NameMatch by its member name, for example 'Exact'.
        /// </summary>
        public enum RemoveMsiUsingProductNameMatchType
        {
            Contains,
            Exact,
            Wildcard,
            Regex
        }

        public enum RemoveMsiUsingProductNameFiltersEditingMode
        {
            Simple,
            Advanced
        }
    }
}
