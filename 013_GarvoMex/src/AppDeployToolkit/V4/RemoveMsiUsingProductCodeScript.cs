/*
 * Reads and writes the v4 form of the upgrade action that uninstalls an MSI by its product code.
 * The region constructor reads the variables and the Start-ADTMsiProcess arguments into the base
 * properties before ValuesRead, and BuildBody rebuilds the body from those properties in a fixed
 * order.
 */
using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit.V4
{
    /// <summary>
    /// v4 region: $productName, $productVersion, then
    /// Start-ADTMsiProcess -Action Uninstall -ProductCode '{...}' [-AdditionalArgumentList "..."] [-ErrorAction SilentlyContinue].
    /// </summary>
    internal class RemoveMsiUsingProductCodeScript : AppDeployToolkit.RemoveMsiUsingProductCodeScript
    {
        private const string Command = "Start-ADTMsiProcess";

        public RemoveMsiUsingProductCodeScript(int level) : base(level)
        {
        }

        public RemoveMsiUsingProductCodeScript(RegionFragment region) : base(region)
        {
            ProductName = ReadVariable("productName");
            ProductVersion = ReadVariable("productVersion");
            string line = FindCommandLine(Command);
            // Quotes around the product code are stripped here and restored by Quote in BuildBody.
            ProductCode = Unquote(ScriptUtils.FindArgValue(line, "-ProductCode"));
            Parameters = Unquote(ScriptUtils.FindArgValue(line, "-AdditionalArgumentList"));
            // Any -ErrorAction argument sets the flag, whatever value follows it; BuildBody writes
            // it back as SilentlyContinue.
            ContinueOnError = ScriptUtils.HasArg(line, "-ErrorAction");
            ValuesRead();
        }

        protected override string BuildBody()
        {
            // "-Action Uninstall" is always written unquoted, unlike the v3 form, and the optional
            // arguments follow only when set.
            string command = $"{Command} -Action Uninstall -ProductCode {Quote(ProductCode)}";
            if (Parameters.IsNotEmpty())
                command += $" -AdditionalArgumentList {DoubleQuote(Parameters)}";
            if (ContinueOnError)
                command += " -ErrorAction SilentlyContinue";
            return string.Join(Environment.NewLine, $"$productName = {Quote(ProductName)}", $"$productVersion = {Quote(ProductVersion)}", command);
        }
    }
}
