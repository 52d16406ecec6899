/*
 * Supplies the v3 regular-expression parsers for the session variables. Each parser's pattern
 * captures the declaration in group 1 and the assignment in group 2, and a transformation converts
 * the assignment to a value and back. The base type decides when these parsers are used.
 */
using GarvoMex.AppDeployToolkit.RegularExpressions;

namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// The v3 variables: the $DeployMode, $AllowRebootPassThru and $TerminalServerMode parameters,
    /// and the [string]$appName ... [version]$deployAppScriptVersion assignments at the top of the script.
    /// </summary>
    internal class AdtSessionVariables : AppDeployToolkit.AdtSessionVariables
    {
        /// <summary>
        /// Matches "= 'text'" or "= \"text\"". The greedy .* runs to the last quote on the line.
        /// </summary>
        private const string StringValue = @"(\s*=\s*(?:'.*'|"".*""))";

        /// <summary>
        /// The assignment is optional, and the pattern ends at a comma or the end of the line. When
        /// no default is present, writing inserts " = 'value'" straight after [string]$DeployMode.
        /// </summary>
        protected override RegexGroupParser<string> DeployModeParser { get; } = new(@"(\[string\]\$DeployMode)" + StringValue + @"?(,|\s*$)", [2], typeof(StringAssignmentTransformation));

        /// <summary>
        /// Inverted: "$AllowRebootPassThru = $true" reads as SuppressRebootPassThru false. With no
        /// assignment the switch reads false, so suppression reads true.
        /// </summary>
        protected override RegexGroupParser<bool> SuppressRebootPassThruParser { get; } = new(@"(\[switch\]\$AllowRebootPassThru)(\s*=\s*(?:\$true|\$false))?(,|\s*$)", [2], typeof(InvertedBooleanAssignmentTransformation));

        protected override RegexGroupParser<bool> IsTerminalServerModeParser { get; } = new(@"(\[switch\]\$TerminalServerMode)(\s*=\s*(?:\$true|\$false))?(,|\s*$)", [2], typeof(BooleanAssignmentTransformation));

        protected override RegexGroupParser<string> AppNameParser { get; } = Variable("appName");

        protected override RegexGroupParser<string> AppVersionParser { get; } = Variable("appVersion");

        protected override RegexGroupParser<string> AppVendorParser { get; } = Variable("appVendor");

        protected override RegexGroupParser<string> AppArchitectureParser { get; } = Variable("appArch");

        protected override RegexGroupParser<string> AppLanguageParser { get; } = Variable("appLang");

        protected override RegexGroupParser<string> AppRevisionParser { get; } = Variable("appRevision");

        protected override RegexGroupParser<string> AppScriptDateParser { get; } = Variable("appScriptDate");

        protected override RegexGroupParser<string> AppScriptAuthorParser { get; } = Variable("appScriptAuthor");

        /// <summary>
        /// A [version] cast is allowed before the quoted value. A null version is written as ''.
        /// </summary>
        protected override RegexGroupParser<string> DeployAppScriptVersionParser { get; } = new(@"(\[version\]\$deployAppScriptVersion)(\s*=\s*(?:\[version\])?\s*(?:'.*'|"".*""))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        /// <summary>
        /// The assignment is required, so a bare declaration is not matched, and Read returns an
        /// empty string for it.
        /// </summary>
        private static RegexGroupParser<string> Variable(string name) =>
            new(@"(\[string\]\$" + name + ")" + StringValue, [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));
    }
}
