/*
 * Reads and writes the v4 form of the upgrade action that runs an uninstaller executable. The
 * region constructor fills the base properties from the variables and the Start-ADTProcess
 * arguments before ValuesRead, and BuildBody regenerates the body from them, so the two must agree
 * on argument names.
 */
using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// v4 region: $productName, $productVersion, $uninstallExePath = "...", then
    /// Start-ADTProcess -FilePath $uninstallExePath [-ArgumentList "..."] [-ErrorAction SilentlyContinue].
    /// </summary>
    internal class RemoveExeUsingCommandLineScript : AppDeployToolkit.RemoveExeUsingCommandLineScript
    {
        private const string Command = "Start-ADTProcess";

        public RemoveExeUsingCommandLineScript(int level) : base(level)
        {
        }

        public RemoveExeUsingCommandLineScript(RegionFragment region) : base(region)
        {
            ProductName = ReadVariable("productName");
            ProductVersion = ReadVariable("productVersion");
            // The path is kept unescaped because BuildBody writes it back through DoubleQuote.
            UninstallExePath = ScriptUtils.UnEscapeString(GetUninstallExePath(RegionText), "\"");
            string line = FindCommandLine(Command);
            Parameters = Unquote(ScriptUtils.FindArgValue(line, "-ArgumentList"));
            // The mere presence of -ErrorAction sets the flag whatever its value, so -ErrorAction
            // Stop also reads as true, and BuildBody always writes SilentlyContinue.
            ContinueOnError = ScriptUtils.HasArg(line, "-ErrorAction");
            ValuesRead();
        }

        protected override string BuildBody()
        {
            // Optional arguments are added only when set; with neither, the command is just
            // "Start-ADTProcess -FilePath $uninstallExePath".
            string command = $"{Command} -FilePath $uninstallExePath";
            if (Parameters.IsNotEmpty())
                command += $" -ArgumentList {DoubleQuote(Parameters)}";
            if (ContinueOnError)
                command += " -ErrorAction SilentlyContinue";
            return string.Join(Environment.NewLine, $"$productName = {Quote(ProductName)}", $"$productVersion = {Quote(ProductVersion)}",
                $"$uninstallExePath = {DoubleQuote(UninstallExePath)}", command);
        }
    }
}
