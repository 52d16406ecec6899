/*
 * Finds the $adtSession hashtable in a parsed deployment script and exposes its entries. The regex
 * parsers serve the base class for script parameters and for App* keys. ForceWimDetection is read
 * and written through an optional bool variable bound to that hashtable. If the script has no
 * $adtSession block, the constructor builds an empty one, so the variable still has a hashtable to
 * write into.
 */
using System.Text.RegularExpressions;

using SelraTix.Commons;

using GarvoMex.AppDeployToolkit.RegularExpressions;

namespace GarvoMex.AppDeployToolkit.V4
{
    internal partial class AdtSessionVariables : AppDeployToolkit.AdtSessionVariables, IAdtSessionVariables
    {
        private readonly HashTable _adtSession;
        private readonly AdtSessionBoolVariable _forceWimDetectionVariable;

        /// <summary>
        /// Group 2 is the optional "= '...'" or "= \"...\"" part after the DeployMode parameter.
        /// The trailing group accepts a comma or line end, so parameters in the middle or at the
        /// end of a list both match.
        /// </summary>
        protected override RegexGroupParser<string> DeployModeParser { get; } = new(@"(\[System\.String\]\$DeployMode)(\s*=\s*(?:(?:'.*')|(?:"".*"")))?(,|\s*$)", [2], typeof(StringAssignmentTransformation));

        /// <summary>
        /// Reads the AllowRebootPassThru switch through an inverted transformation to give the
        /// suppress value. An explicit "$true" or "$false" is captured in group 2 when present.
        /// </summary>
        protected override RegexGroupParser<bool> SuppressRebootPassThruParser { get; } = new(@"(\[System\.Management\.Automation\.SwitchParameter\]\s*\$AllowRebootPassThru)(\s*=\s*(?:\$true|\$false))?(,|\s*$)", [2], typeof(InvertedBooleanAssignmentTransformation));

        protected override RegexGroupParser<bool> IsTerminalServerModeParser { get; } = new(@"(\[System\.Management\.Automation\.SwitchParameter\]\s*\$TerminalServerMode)(\s*=\s*(?:\$true|\$false))?(,|\s*$)", [2], typeof(BooleanAssignmentTransformation));

        /// <summary>
        /// From "$adtSession = @{" the lazy scan reaches the first AppName key and captures its
        /// quoted assignment in group 2. Since "." stops at a line end, the value is taken from the
        /// same line, up to its last matching quote. The other App* and DeployAppScriptVersion
        /// parsers follow this pattern with their own key.
        /// </summary>
        protected override RegexGroupParser<string> AppNameParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppName)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppVersionParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppVersion)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppVendorParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppVendor)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        /// <summary>
        /// The key must be exactly AppArch followed by optional whitespace and "=", so a longer key
        /// that starts with it is not matched.
        /// </summary>
        protected override RegexGroupParser<string> AppArchitectureParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppArch)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppLanguageParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppLang)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppRevisionParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppRevision)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppScriptDateParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppScriptDate)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppScriptAuthorParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppScriptAuthor)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> DeployAppScriptVersionParser { get; } = new(@"\$adtSession\s*=\s*@\{[\s\S]*?(DeployAppScriptVersion)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));


        /// <summary>
        /// Takes the first HashTable child whose previous sibling is a text fragment that, with its
        /// leading spaces trimmed, starts "$adtSession =". A hashtable with nothing before it, or
        /// preceded by any other text, is skipped.
        /// </summary>
        public AdtSessionVariables(RootFragment rootFragment)
        {
            ITextFragment previousTextFragment = null;
            foreach (var child in rootFragment.Children)
            {
                if (child is HashTable hashTable && previousTextFragment is TextFragment textFragment)
                {
                    if (textFragment.Text.IsNotEmpty() && AdtSessionAssignmentMatcher().Match(textFragment.Text.TrimStart()).Success)
                    {
                        this._adtSession = hashTable;
                        break;
                    }
                }

                previousTextFragment = child;
            }

            // When no $adtSession block is found, this builds a detached hashtable at depth 1 from
            // just "@{" and "}". New entries are then inserted before the "}", but this hashtable
            // is not added to rootFragment.
            if (this._adtSession == null)
            {
                this._adtSession = new HashTable(1);
                this._adtSession.Children.Add(new TextFragment("@{"));
                this._adtSession.Children.Add(new TextFragment("}"));
            }

            // Optional, so setting ForceWimDetection to false removes its line rather than writing
            // "$false".
            this._forceWimDetectionVariable = new AdtSessionBoolVariable(this._adtSession, "ForceWimDetection", true);
        }

        public bool ForceWimDetection
        {
            get => this._forceWimDetectionVariable.Value; set => this._forceWimDetectionVariable.Value = value;
        }

        /// <summary>
        /// Anchored at the start, which is why the caller trims leading whitespace before matching.
        /// </summary>
        [GeneratedRegex(@"^\$adtSession\s*=", RegexOptions.Compiled)]
        private static partial Regex AdtSessionAssignmentMatcher();

        protected HashTable AdtSession => this._adtSession;
    }
}
