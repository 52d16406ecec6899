/*
 * Entry point of the command-line tool. It sets an invariant culture, initializes assemblies,
 * registers a template manager factory, and loads the log4net configuration from an embedded
 * resource. It then builds a dependency-injection container holding one CommandLineExecutor and
 * seven ICLCommand singletons. Execute replaces an empty argument list with "help" and logs the
 * command line. It passes the arguments to the executor only when the license validates or the
 * first argument is activate, disableUpdates or help. Failures are logged, and with -waitOnError
 * the console can pause before exit.
 */
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Licensing;
using SelraTix.Logging;
using SelraTix.Templates;
using BriroVex;
using BriroVex.Config;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Linq;

namespace BriroVexCL
{
    public class Program
    {        
        /// <summary>
        /// Only ArgName is used: both catch blocks compare it, ignoring case, against every
        /// argument.
        /// </summary>
        private static readonly CommandLineArg WaitParam = new CommandLineArg("-waitOnError");
        public static void Main(string[] args)
        {
            new Program().Execute(args);
        }

        protected void Execute(string[] args)
        {
            // The order matters: logging is configured before the first GetLogger call below
            // writes anything. The template lambda reads both paths from MrpAppSettingsConfig each
            // time it is called.
            CultureInfoExtensions.ConfigureAsInvariant();
            AssemblyInitializer.Initialize(true);
            DependencyManager.Register(() => new TemplateManager(DependencyManager.Find<MrpAppSettingsConfig>().AppTemplatePath, DependencyManager.Find<MrpAppSettingsConfig>().UserTemplatePath));
            Logger.Configure(Properties.Resources.log4net);

            // Every command is registered under the same ICLCommand interface, so adding a command
            // means adding a line here.
            var serviceProvider = new ServiceCollection()
                .AddSingleton<CommandLineExecutor>()
                .AddSingleton<ICLCommand, ActivateLicenseCommand>()
                .AddSingleton<ICLCommand, ApplyTemplateCommand>()
                .AddSingleton<ICLCommand, BuildMsiCommand>()
                .AddSingleton<ICLCommand, CaptureSnapshotsCommand>()
                .AddSingleton<ICLCommand, DisableUpdatesCommand>()
                .AddSingleton<ICLCommand, HelpCommand>()
                .AddSingleton<ICLCommand, MsixValidateCommand>()
                .BuildServiceProvider();

            try
            {                
                Logger.GetLogger("LogFile").Info(" =========================================================");

                // Replacing an empty array with { "help" } guarantees that args[0] exists for the
                // license check below.
                if (args.IsEmpty())
                {
                    args = new string[] { "help" };
                }

                Logger.GetLogger("LogFile").Info("Executing: " + string.Join(" ", args));

                // The || short-circuits, so ValidateLicenseFromFile runs first for every command,
                // including the exempt ones. If it throws, control goes to the general catch. Only
                // the literal words are exempt: "HELP" bypasses the check, but "-h" or "--help" do
                // not.
                if (ValidateLicenseFromFile() ||
                    args[0].Equals("activate", StringComparison.OrdinalIgnoreCase) ||
                    args[0].Equals("disableUpdates", StringComparison.OrdinalIgnoreCase) ||
                    args[0].Equals("help", StringComparison.OrdinalIgnoreCase))
                {
                    serviceProvider.GetService<CommandLineExecutor>().Execute(args);
                }
                else
                {
                    // waitOnError: true makes this the case where the general catch pauses, but
                    // only if -waitOnError was also passed.
                    throw new CommandExecutionException("SelraTix application is not activated.", waitOnError: true);
                }
            }
            catch (UnsupportedCLArgException ex)
            {
                if (args.Length.IsNotEmpty())
                {
                    Logger.Error(ex.Message + " See \"mrp help\".");
                }

                // An unsupported argument pauses whenever -waitOnError is present; no exception
                // flag is checked here.
                if (args.Any(arg => WaitParam.ArgName.Equals(arg, StringComparison.OrdinalIgnoreCase)))
                {
                    Console.ReadKey();
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is logged only with -d and
                // more than one argument. For example, "build -d" gets the full text, while "-d"
                // alone gets only the message.
                if (args != null && args.Length > 1 && args.ToList().Contains("-d"))
                {
                    Logger.Error("Command line execution failed with an error: " + ex?.ToString());
                }
                else
                {
                    Logger.Error("Command line execution failed with an error: " + ex.Message);
                }

                if (args.Any(arg => WaitParam.ArgName.Equals(arg, StringComparison.OrdinalIgnoreCase)))
                {
                    // Both conditions are needed: the -waitOnError argument and an exception of
                    // this type with WaitOnError set. Any other exception never pauses.
                    if (ex is CommandExecutionException executionException && executionException.WaitOnError)
                    {
                        Console.ReadKey();
                    }
                }
            }
            finally
            {
                // Runs after success and after every caught failure, so each run's log block is
                // closed with a separator.
                Logger.GetLogger("LogFile").Info("=========================================================");
            }
        }

        /// <summary>
        /// Uses the license file under AppDataLicensePath when it exists and falls back to
        /// BaseLicenseFilePath otherwise. The result is IsValid after loading, and any exception
        /// from ValidateFromFile reaches Execute's general catch.
        /// </summary>
        private bool ValidateLicenseFromFile()
        {
            LicenseManager licenseManager = DependencyManager.Find<LicenseManager>();

            if (File.Exists(DependencyManager.Find<MrpFilesAndDirectories>().AppDataLicensePath))
            {
                licenseManager.ValidateFromFile(DependencyManager.Find<MrpFilesAndDirectories>().AppDataLicensePath);
            }
            else
            {
                licenseManager.ValidateFromFile(DependencyManager.Find<MrpFilesAndDirectories>().BaseLicenseFilePath);
            }

            return licenseManager.IsValid();
        }
    }
}
