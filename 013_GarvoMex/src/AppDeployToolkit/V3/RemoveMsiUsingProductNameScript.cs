/*
 * Reads and writes the v3 upgrade action that removes MSI applications matched by product name,
 * with optional include and exclude filter lists. The constructor splits the
 * Remove-MSIApplications line into the two filter arrays and the plain arguments before them,
 * parsing each array with FilterMatcher. BuildBody writes the plain arguments first and the filter
 * arrays last, which is the layout the constructor's splitting expects.
 */
using System.Text.RegularExpressions;
using SelraTix.Commons;
using static GarvoMex.AppDeployToolkit.V3.RemoveMsiUsingProductNameFilterScript;

namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// v3 region: $productName, then Remove-MSIApplications -Name $productName [-Exact]
    /// [-AddParameters "..."] [-ContinueOnError $true] [-FilterApplication @(...)] [-ExcludeFromUninstall @(...)],
    /// each filter list holding @('Property', Value, 'MatchType') entries.
    /// </summary>
    internal class RemoveMsiUsingProductNameScript : AppDeployToolkit.RemoveMsiUsingProductNameScript, IRemoveMsiUsingProductNameScript
    {
        private const string Command = "Remove-MSIApplications";
        private const string Include = "-FilterApplication";
        private const string Exclude = "-ExcludeFromUninstall";

        /// <summary>
        /// Matches one entry such as @('DisplayName', 'It''s', 'Exact'): a property word, a value
        /// that is either a single-quoted string with '' as an embedded quote or a bare $true or
        /// $false, and a match-type word.
        /// </summary>
        private static readonly Regex FilterMatcher = new(@"@\(\s*'(?<p>\w+)'\s*,\s*(?<v>'(?:[^']|'')*'|\$true|\$false)\s*,\s*'(?<m>\w+)'\s*\)", RegexOptions.IgnoreCase);

        public RemoveMsiUsingProductNameScript(int level) : base(level)
        {
        }

        public RemoveMsiUsingProductNameScript(RegionFragment region) : base(region)
        {
            ProductName = ReadVariable("productName");
            string line = FindCommandLine(Command);
            // The surrounding spaces make only a whole argument name match; both searches ignore
            // case, and -1 means the argument is absent.
            int includeIdx = line.IndexOf(" " + Include + " ", StringComparison.OrdinalIgnoreCase);
            int excludeIdx = line.IndexOf(" " + Exclude + " ", StringComparison.OrdinalIgnoreCase);
            // Each list's text runs from its own argument to the other one when that comes later,
            // else to the end of the line. For include at 40 and exclude at 80, include reads
            // line[40..80] and exclude reads line[80..].
            IncludedApplications = ReadFilters(includeIdx < 0 ? string.Empty : excludeIdx > includeIdx ? line[includeIdx..excludeIdx] : line[includeIdx..]);
            ExcludedApplications = ReadFilters(excludeIdx < 0 ? string.Empty : includeIdx > excludeIdx ? line[excludeIdx..includeIdx] : line[excludeIdx..]);
            // The earliest filter argument, or the line length when there is none, marks where the
            // plain arguments end, so words like -Exact inside a quoted filter value are never
            // taken as arguments.
            int filtersIdx = new[] { includeIdx, excludeIdx }.Where(idx => idx >= 0).DefaultIfEmpty(line.Length).Min();
            line = line[..filtersIdx];
            Exact = ScriptUtils.HasArg(line, "-Exact");
            Parameters = Unquote(ScriptUtils.FindArgValue(line, "-AddParameters"));
            ContinueOnError = "$true".Equals(ScriptUtils.FindArgValue(line, "-ContinueOnError"), StringComparison.OrdinalIgnoreCase);
            ValuesRead();
        }

        public bool Exact { get; set; }

        public List<RemoveMsiUsingProductNameFilterScript> IncludedApplications { get; set; } = [];

        public List<RemoveMsiUsingProductNameFilterScript> ExcludedApplications { get; set; } = [];

        protected override string BuildBody()
        {
            // Filters are appended after every plain argument, because the constructor reads the
            // plain arguments only from the text before the first filter argument.
            string command = $"{Command} -Name $productName";
            if (Exact)
                command += " -Exact";
            if (Parameters.IsNotEmpty())
                command += $" -AddParameters {DoubleQuote(Parameters)}";
            if (ContinueOnError)
                command += " -ContinueOnError $true";
            command += BuildFilters(Include, IncludedApplications) + BuildFilters(Exclude, ExcludedApplications);
            return string.Join(Environment.NewLine, $"$productName = {Quote(ProductName)}", command);
        }

        private static string BuildFilters(string argName, List<RemoveMsiUsingProductNameFilterScript> filters)
        {
            // Entries without a Property are dropped, a missing MatchType is written as Exact, and
            // an Is64BitApplication value goes out bare because it holds a $true or $false
            // literal. One DisplayName entry gives " -FilterApplication @(,@('DisplayName', 'Foo',
            // 'Exact'))".
            var entries = (filters ?? []).Where(filter => filter.Property != null)
                .Select(filter => $"@('{filter.Property}', "
                                  + (filter.Property == RemoveMsiUsingProductNameFilterProperty.Is64BitApplication ? filter.Value : Quote(filter.Value))
                                  + $", '{filter.MatchType ?? RemoveMsiUsingProductNameFilterMatchType.Exact}')")
                .ToList();
            // A single entry needs the unary comma to stay an array of arrays
            return entries.Count == 0 ? string.Empty : $" {argName} @({(entries.Count == 1 ? "," : string.Empty)}{string.Join(", ", entries)})";
        }

        private static List<RemoveMsiUsingProductNameFilterScript> ReadFilters(string text)
        {
            // Unknown property or match-type names become null instead of failing, so such entries
            // survive reading but are skipped by BuildFilters; a quoted value is unquoted, while
            // $true and $false are kept as written.
            return FilterMatcher.Matches(text).Select(match => new RemoveMsiUsingProductNameFilterScript
            {
                Property = Enum.TryParse(match.Groups["p"].Value, true, out RemoveMsiUsingProductNameFilterProperty property) ? property : null,
                MatchType = Enum.TryParse(match.Groups["m"].Value, true, out RemoveMsiUsingProductNameFilterMatchType matchType) ? matchType : null,
                Value = match.Groups["v"].Value.StartsWith('\'') ? Unquote(match.Groups["v"].Value) : match.Groups["v"].Value
            }).ToList();
        }
    }
}
