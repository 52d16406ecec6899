/*
 * Checks the script fragment parser and the string helpers the script models are built on. Parsing
 * followed by Text must give back the exact input, for the shipped templates and for a hand-made
 * fragment. Double-quoted escapes must undo correctly. Commands closed by a brace or a parenthesis
 * must keep their argument lists apart from the surrounding text. Session hashtable values must be
 * read whole, even when they hold '=' or nested collections.
 */
using System.IO;
using System.Linq;
using GarvoMex.AppDeployToolkit;
using Xunit;

namespace Tests.GarvoMex
{
    // The fragment parser and the script helpers the model rests on.
    public class ScriptParsingTests
    {
        /// <summary>
        /// Packs many constructs a splitter can get wrong into one fragment: a param block, a
        /// nested array inside a hashtable, a backtick-escaped quote, a quoted path with a space, a
        /// pipeline, a here-string inside if, region markers, a backtick line continuation and a
        /// trailing comment. The first lines end in CRLF and the rest in LF, so a round trip also
        /// proves that line endings are kept exactly as written.
        /// </summary>
        private const string Tricky =
            "param([string]$a = 'x')\r\n$h = @{ A = @(1, 2); B = \"q`\"\" }; Get-Item -Path 'C:\\a b' | Select-Object -First 1\r\n" +
            "function F {\n  if ($a) { Write-Host @'\nhere\n'@ }\n}\n#region R\nWrite-Output `\n  'next' # tail\n#endregion\n";

        [Theory]
        [InlineData("v3/Deploy-Application.ps1")]
        [InlineData("v4/Invoke-AppDeployToolkit.ps1")]
        [InlineData(null)]
        public void ParserRoundTripsAScriptByteForByte(string templateFile)
        {
            // A null template selects the inline fragment; the other cases read the shipped
            // toolkit scripts from the default toolkit root.
            string text = templateFile == null ? Tricky : File.ReadAllText(Path.Combine(IAdtFilesAndFolders.DefaultToolkitRootDirectory, templateFile));
            Assert.Equal(text, new Ps1FileFragmentBuilder().Build(text).Text);
        }

        [Theory]
        [InlineData("``n", "`n")]
        [InlineData("a`nb", "a\nb")]
        [InlineData("``", "`")]
        [InlineData("q\"\"`\"", "q\"\"")]
        public void DoubleQuotedStringsUnescapeFromLeftToRight(string escaped, string text)
        {
            // Unescaping must run left to right: in "``n" the pair `` collapses to one backtick
            // first, so the n stays a letter and the result is "`n", not a backtick followed by a
            // newline. In the last case, "" and `" each become one quote, giving q"".
            Assert.Equal(text, ScriptUtils.UnEscapeString(escaped, "\""));
            // Escaping and then unescaping must return the original text.
            Assert.Equal(text, ScriptUtils.UnEscapeString(ScriptUtils.EscapeString(text, "\""), "\""));
        }

        [Fact]
        public void ACommandClosedByABraceKeepsItsArgumentsApart()
        {
            // The script carries the pre-installation banner that the V3 model's PreInstall
            // section is found by. The command sits on one line between braces, so the closing
            // brace must not be read as an argument.
            const string script = "If ($true) {\n    ##*=====\n    ##* PRE-INSTALLATION\n    ##*=====\n" +
                                  "    If ($x) { Show-InstallationWelcome -AllowDefer -AllowDeferCloseApps -DeferTimes 3 }\n}\n";
            var file = new global::GarvoMex.AppDeployToolkit.V3.DeployApplicationPs1File(script);
            var welcome = file.PreInstall.ShowInstallWelcomeCommand;
            // DeferTimes reads as 3 only if the trailing "}" stayed outside the command.
            Assert.Equal(3, welcome.DeferTimes);

            // AllowDeferCloseApps begins with the name AllowDefer, so clearing AllowDefer must
            // remove that one switch and leave the longer one in place.
            welcome.AllowDefer = false;
            Assert.True(welcome.AllowDeferCloseApps);
            // Write regenerates the text from the changed model; the assertion shows the braces
            // and spacing around the command survive.
            file.Write();
            Assert.Contains("{ Show-InstallationWelcome -AllowDeferCloseApps -DeferTimes 3 }", file.Text);
        }

        [Fact]
        public void ACommandInsideAnArrayEndsAtItsClosingParenthesis()
        {
            // The inner "($b)" closes before the array does, so the command must end at the
            // array's own closing parenthesis, not the first one.
            var root = new Ps1FileFragmentBuilder().Build("$a = @(Get-Item ($b) -Force)\nWrite-Output $a\n");
            Assert.Equal("Get-Item ($b) -Force", Assert.Single(root.Children.OfType<ArrayFragment>().Single().Children.OfType<CommandFragment>()).Text.Trim());
            // The second line must be a separate top-level command, not part of the array.
            Assert.Equal("Write-Output $a", root.Children.OfType<CommandFragment>().Single().Text);
        }

        [Theory]
        [InlineData("AppProcessesToClose = 'a=b'", "'a=b'")]
        [InlineData("AppProcessesToClose = @('a', @{ Name = 'b' })", "@('a', @{ Name = 'b' })")]
        public void SessionHashtableValuesReadWhole(string line, string value)
        {
            // The first case puts '=' inside a quoted value, and the second nests an array and a
            // hashtable. ForceWimDetection follows on its own line.
            var file = new global::GarvoMex.AppDeployToolkit.V41.DeployApplicationPs1File("$adtSession = @{\n    " + line + "\n    ForceWimDetection = $true\n}\n");
            var variables = (global::GarvoMex.AppDeployToolkit.V41.IAdtSessionVariables)file.SessionVariables;
            Assert.Equal(value, variables.AppProcessesToClose);
            // Reading ForceWimDetection as true shows that the earlier value did not swallow the
            // next key.
            Assert.True(variables.ForceWimDetection);
        }
    }
}
