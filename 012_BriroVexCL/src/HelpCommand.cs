/*
 * Prints the command-line tool's usage text through a log4net logger, one Info call per output
 * line. The Commands property gives the tokens that select this command. Execute ignores its
 * arguments and always writes the same fixed text. That text covers the general usage line, the
 * list of commands, and a section for each command with its description, usage, arguments and an
 * example.
 */
using log4net;
using SelraTix.CLBase;
using SelraTix.Logging;

namespace BriroVexCL
{
    public class HelpCommand : ICLCommand
    {
        /// <summary>
        /// Static, so every instance shares one logger fetched by the name "HelpCommandLogger";
        /// where the lines end up depends on the log4net configuration that Program.Execute loads
        /// before any command runs.
        /// </summary>
        private static readonly ILog HelpLogger = Logger.GetLogger("HelpCommandLogger");

        /// <summary>
        /// Builds a new seven-element array on each get, so a caller that changes the returned
        /// array does not change what later callers see; Program turns an empty argument list into
        /// "help", which matches the last entry.
        /// </summary>
        public string[] Commands
        {
            get
            {
                return new string[]
                {
                    string.Empty, "/?", "-?", "/h", "-h", "--help", "help"
                };
            }
        }

        /// <summary>
        /// The args parameter is never read, so "help build" prints exactly the same full text as
        /// "help".
        /// </summary>
        public void Execute(string[] args)
        {
            // Empty Info calls produce the blank lines that separate the sections of the printed
            // text.
            HelpLogger.Info(string.Empty);
            HelpLogger.Info("Usage:");
            HelpLogger.Info("   mrp [command] [args...]");
            HelpLogger.Info(string.Empty);
            // This list is kept in step by hand with the ICLCommand registrations in
            // Program.Execute and with the per-command sections that follow.
            HelpLogger.Info("Available commands:");
            HelpLogger.Info("   capture");
            HelpLogger.Info("   build");
            HelpLogger.Info("   msixValidate");
            HelpLogger.Info("   applyTemplate");
            HelpLogger.Info("   activate");
            HelpLogger.Info("   DisableUpdates");
            HelpLogger.Info(string.Empty);
            HelpLogger.Info("\"capture\" command:");
            HelpLogger.Info("   Description:");
            HelpLogger.Info("       Creates a snapshot of the system.");
            HelpLogger.Info("   Usage:");
            HelpLogger.Info("       mrp capture [path]");
            HelpLogger.Info("   Args:");
            // In C# source, \" prints a quote and \\ prints one backslash, so this line shows
            // C:\MRP\Snapshots\Snapshot_timestamp.mrps; it only describes the default path and
            // does not set it.
            HelpLogger.Info("       [path] - path on disk where to save captured snapshot. Default path will be used if not arg is not provided. Default path: \"C:\\MRP\\Snapshots\\Snapshot_timestamp.mrps\"");
            HelpLogger.Info("   Example:");
            HelpLogger.Info("       mrp capture \"C:\\MRP\\Snapshots\\MyCustomSnapshot.mrps\"");
            HelpLogger.Info(string.Empty);

            HelpLogger.Info("\"build\" command:");
            HelpLogger.Info("   Description:");
            HelpLogger.Info("       Creates an MSI file from snapshots.");
            HelpLogger.Info("   Usage:");
            // Argument names here are printed as text only; adding or renaming a build option
            // means editing this string as well as the code that parses it.
            HelpLogger.Info("       mrp build -FirstSnapshot [firstSnapshotPath] -SecondSnapshot [SecondSnapshotPath] [args...]");
            HelpLogger.Info("   Args:");
            HelpLogger.Info("       [firstSnapshotPath] - path of the first snapshot");
            HelpLogger.Info("       [secondSnapshotPath] - path of the second snapshot");
            HelpLogger.Info("       Required [args]:");
            HelpLogger.Info("           -inside -outside - CAB location");
            HelpLogger.Info("           -x86 -x64 - MSI architecture");
            HelpLogger.Info("       Optional [args]:");
            // The allowed values and defaults for compression and cab size are documentation text;
            // changing the real limits elsewhere does not update these lines.
            HelpLogger.Info("           -Compression - Compression level. Allowed values: \"none; min; normal; max\". Default value: \"min\"");
            HelpLogger.Info("           -CabSize - Cab file size in MB. Default value: 300. Max value: 2000");
            HelpLogger.Info("   Example:");
            HelpLogger.Info("       mrp build -FirstSnapshot \"C:\\Snapshot1.mrps\" -SecondSnapshot \"C:\\Snapshot2.mrps\" -inside -x86 -CabSize 300 -Compression none");
            HelpLogger.Info(string.Empty);

            HelpLogger.Info("\"msixValidate\" command");
            HelpLogger.Info("   Description:");
            HelpLogger.Info("       Creates a report of MSIX incompabilities.");
            HelpLogger.Info("   Usage:");
            HelpLogger.Info("       mrp msixValidate -FirstSnapshot [firstSnapshotPath] -SecondSnapshot [SecondSnapshotPath] -OutputPath [outputPath]");
            HelpLogger.Info("   Args:");
            HelpLogger.Info("       [firstSnapshotPath] - path of the first snapshot");
            HelpLogger.Info("       [secondSnapshotPath] - path of the second snapshot");
            HelpLogger.Info("       [outputPath] - path where to save validation results output file");
            HelpLogger.Info("   Example:");
            HelpLogger.Info("       mrp msixValidate -FirstSnapshot \"C:\\Snapshot1.mrps\" -SecondSnapshot \"C:\\Snapshot2.mrps\" -OutputPath \"C:\\Results.csv\"");
            HelpLogger.Info(string.Empty);

            HelpLogger.Info("\"applyTemplate\" command");
            HelpLogger.Info("   Description:");
            HelpLogger.Info("       Applies template to specified MSI or MST.");
            HelpLogger.Info("   Usage:");
            // Template names come first on the command line, before any dash option, as the line
            // after the Args heading states.
            HelpLogger.Info("       mrp applyTemplate [templateNames...] -MsiPath [msiPath] -MsiPath [mstPath]");
            HelpLogger.Info("   Args:");
            HelpLogger.Info("       [templateNames...] - one or multiple space seperated template names. Must follow immediately after command");
            HelpLogger.Info("       [msiPath] - path of an existing msi file");
            HelpLogger.Info("       [mstPath] - path of a new or existing mst file");
            HelpLogger.Info("   Example:");
            HelpLogger.Info("       mrp applyTemplate MasterTemplate1 MasterTemplate2 -MsiPath \"C:\\Master.msi\" -MsiPath \"C:\\Master.mst\"");
            HelpLogger.Info(string.Empty);

            HelpLogger.Info("\"activate\" command");
            HelpLogger.Info("   Description:");
            HelpLogger.Info("       Activates license.");
            HelpLogger.Info("   Usage:");
            // Program lets "activate" run without a valid license, so this section is what a user
            // sees while activation is still needed.
            HelpLogger.Info("       mrp activate -email [email] -licensekey [licenseKey] -allusers");
            HelpLogger.Info("   Args:");
            HelpLogger.Info("       [email] - e-mail address assigned to SelraTix license key");
            HelpLogger.Info("       [licenseKey] - valid license key");
            HelpLogger.Info("   Optional Args:");
            HelpLogger.Info("       -allUsers - adds licence for all users");
            HelpLogger.Info("   Example:");
            HelpLogger.Info("       mrp activate -email example@example.com -licensekey \"1234567890\"");
            HelpLogger.Info(string.Empty);

            HelpLogger.Info("\"DisableUpdates\" command");
            HelpLogger.Info("   Description:");
            HelpLogger.Info("       Disables/enables update notification window.");
            HelpLogger.Info("   Usage:");
            // Program also lets "disableUpdates" run without a valid license, and it compares that
            // name ignoring case, so the mixed-case spelling shown here is accepted.
            HelpLogger.Info("       mrp DisableUpdates [true|false] -allUsers");
            HelpLogger.Info("   Args:");
            HelpLogger.Info("       [true|false] - true to disable updates, false to enable.");
            HelpLogger.Info("   Optional Args:");
            HelpLogger.Info("       -allUsers - disables/enables update notification window for all users");
            HelpLogger.Info("   Example:");
            HelpLogger.Info("       mrp DisableUpdates true");
        }
    }
}
