/*
 * Reads and writes the v3 form of the upgrade action that runs an uninstaller executable. The
 * region constructor copies the variables and the Execute-Process arguments into the base
 * properties and then calls ValuesRead. BuildBody rebuilds the whole region body from those
 * properties, so what it writes must stay readable by the constructor.
 */
using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// v3 region: $productName, $productVersion, $uninstallExePath = "...", then
    /// Execute-Process -Path $uninstallExePath [-Parameters "..."] [-ContinueOnError $true].
    /// </summary>
    internal class RemoveExeUsingCommandLineScript : AppDeployToolkit.RemoveExeUsingCommandLineScript
    {
        private const string Command = "Execute-Process";

        public RemoveExeUsingCommandLineScript(int level) : base(level)
        {
        }

        public RemoveExeUsingCommandLineScript(RegionFragment region) : base(region)
        {
            ProductName = ReadVariable("productName");
            ProductVersion = ReadVariable("productVersion");
            // BuildBody writes the path back through DoubleQuote, so it is held here in unescaped
            // form for a double-quoted string.
            UninstallExePath = ScriptUtils.UnEscapeString(GetUninstallExePath(RegionText), "\"");
            string line = FindCommandLine(Command);
            Parameters = Unquote(ScriptUtils.FindArgValue(line, "-Parameters"));
            // Only a literal $true, in any case, sets the flag; a missing argument, $false or a
            // variable all read as false.
            ContinueOnError = "$true".Equals(ScriptUtils.FindArgValue(line, "-ContinueOnError"), StringComparison.OrdinalIgnoreCase);
            ValuesRead();
        }

        protected override string BuildBody()
        {
            // Optional arguments are added only when set, so an empty Parameters and a false
            // ContinueOnError give just "Execute-Process -Path $uninstallExePath".
            string command = $"{Command} -Path $uninstallExePath";
            if (Parameters.IsNotEmpty())
                command += $" -Parameters {DoubleQuote(Parameters)}";
            if (ContinueOnError)
                command += " -ContinueOnError $true";
            return string.Join(Environment.NewLine, $"$productName = {Quote(ProductName)}", $"$productVersion = {Quote(ProductVersion)}",
                $"$uninstallExePath = {DoubleQuote(UninstallExePath)}", command);
        }
    }
}
