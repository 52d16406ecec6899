/*
 * Reads and writes the v3 form of the upgrade action that uninstalls an MSI by its product code.
 * The region constructor takes the variables and the Execute-MSI arguments into the base
 * properties before ValuesRead, and BuildBody regenerates the body from them, with the product
 * code written as the -Path value.
 */
using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit.V3
{
    /// <summary>
    /// v3 region: $productName, $productVersion, then
    /// Execute-MSI -Action 'Uninstall' -Path '{...}' [-AddParameters "..."] [-ContinueOnError $true].
    /// </summary>
    internal class RemoveMsiUsingProductCodeScript : AppDeployToolkit.RemoveMsiUsingProductCodeScript
    {
        private const string Command = "Execute-MSI";

        public RemoveMsiUsingProductCodeScript(int level) : base(level)
        {
        }

        public RemoveMsiUsingProductCodeScript(RegionFragment region) : base(region)
        {
            ProductName = ReadVariable("productName");
            ProductVersion = ReadVariable("productVersion");
            string line = FindCommandLine(Command);
            // In the v3 command the product code travels in -Path; its quotes are stripped here
            // and put back by Quote in BuildBody.
            ProductCode = Unquote(ScriptUtils.FindArgValue(line, "-Path"));
            Parameters = Unquote(ScriptUtils.FindArgValue(line, "-AddParameters"));
            // Only a literal $true, in any case, counts; any other value or no argument leaves
            // ContinueOnError false.
            ContinueOnError = "$true".Equals(ScriptUtils.FindArgValue(line, "-ContinueOnError"), StringComparison.OrdinalIgnoreCase);
            ValuesRead();
        }

        protected override string BuildBody()
        {
            // -Action 'Uninstall' is always written, and the optional arguments follow only when
            // set, in the same order the constructor accepts.
            string command = $"{Command} -Action 'Uninstall' -Path {Quote(ProductCode)}";
            if (Parameters.IsNotEmpty())
                command += $" -AddParameters {DoubleQuote(Parameters)}";
            if (ContinueOnError)
                command += " -ContinueOnError $true";
            return string.Join(Environment.NewLine, $"$productName = {Quote(ProductName)}", $"$productVersion = {Quote(ProductVersion)}", command);
        }
    }
}
