using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Logging;

namespace SelraTix.Toolbox.CL
{
    /// <summary>
    /// mpt, the SelraTix toolbox command line: runs the command that the first argument names.
    /// </summary>
    public class Program
    {
        public static readonly CommandLineArg WaitParam = new CommandLineArg("-waitOnError");
        public static readonly CommandLineArg DebugParam = new CommandLineArg("-d");

        public static void Main(string[] args)
        {
            CultureInfoExtensions.ConfigureAsInvariant();
            AssemblyInitializer.Initialize(true);
            Logger.Configure(LoadResource("log4net.config"));

            var serviceProvider = new ServiceCollection()
                .AddSingleton<CommandLineExecutor>()
                .AddSingleton<ICLCommand, HelpCommand>()
                .BuildServiceProvider();

            try
            {
                serviceProvider.GetService<CommandLineExecutor>().Execute(args.IsEmpty() ? new[] { "help" } : args);
            }
            catch (UnsupportedCLArgException ex)
            {
                Logger.Error(ex.Message + " See \"mpt help\".");
                WaitOnError(args);
            }
            catch (Exception ex)
            {
                Logger.Error("Command execution failed with an error: " + (args.Contains(DebugParam.ArgName) ? ex.ToString() : ex.Message));
                WaitOnError(args);
            }
        }

        private static void WaitOnError(string[] args)
        {
            if (args.Contains(WaitParam.ArgName))
            {
                Console.ReadKey();
            }
        }

        private static byte[] LoadResource(string name)
        {
            using (var stream = typeof(Program).Assembly.GetManifestResourceStream(name))
            using (var result = new MemoryStream())
            {
                stream.CopyTo(result);
                return result.ToArray();
            }
        }
    }
}
