/*
 * Prints the usage text for the toolbox through the ConsoleSimple logger, one Info call per line,
 * with empty strings giving blank lines. The text describes the intunewin-extract and
 * intunewin-convert commands. It has to be edited by hand whenever their names or arguments
 * change.
 */
using log4net;

namespace SelraTix.Toolbox.CL
{
    public class HelpCommand : SelraTix.CLBase.ICLCommand
    {
        private static readonly ILog HelpLogger = Logging.Logger.GetLogger("ConsoleSimple");

        /// <summary>
        /// Besides the usual help switches, the list holds the empty string, so an empty command
        /// name is among the names this command claims.
        /// </summary>
        public string[] Commands => new[] { string.Empty, "/?", "-?", "/h", "-h", "--help", "help" };

        public void Execute(string[] args)
        {
            HelpLogger.Info(string.Empty);
            HelpLogger.Info("Usage:");
            HelpLogger.Info("   mpt [command] [args...]");
            HelpLogger.Info(string.Empty);
            HelpLogger.Info("Available commands:");
            HelpLogger.Info("   intunewin-extract");
            HelpLogger.Info("   intunewin-convert");
            HelpLogger.Info(string.Empty);
            // Backslashes and quotes in these lines are C# escapes, so the console shows single
            // backslashes and plain quotes in the example paths.
            HelpLogger.Info("\"intunewin-extract\" command");
            HelpLogger.Info("   Description:");
            HelpLogger.Info("       Extracts content of .intunewin file(s).");
            HelpLogger.Info("   Usage:");
            HelpLogger.Info("       mpt intunewin-extract [path] -waitOnError");
            HelpLogger.Info("   Args:");
            HelpLogger.Info("       [path] - one or many space separated .intunewin file paths");
            HelpLogger.Info("       [waitOnError] - wait for user interaction on errors");
            HelpLogger.Info("   Example:");
            HelpLogger.Info("       mpt intunewin-extract \"C:\\MyPackage\\MyIntunePackage.intunewin\" -waitOnError");
            HelpLogger.Info(string.Empty);
            HelpLogger.Info("\"intunewin-convert\" command");
            HelpLogger.Info("   Description:");
            HelpLogger.Info("       Converts all content in the same directory as [path] into .intunewin file.");
            HelpLogger.Info("   Usage:");
            HelpLogger.Info("       mpt intunewin-convert [path] -waitOnError");
            HelpLogger.Info("   Args:");
            HelpLogger.Info("       [path] - path to setup file");
            HelpLogger.Info("       [waitOnError] - wait for user interaction on errors");
            HelpLogger.Info("   Example:");
            HelpLogger.Info("       mpt intunewin-convert \"C:\\MyPackage\\Deploy-Application.exe\" -waitOnError");
        }
    }
}
