using System;
using System.IO;
using System.Resources;
using BriroVex;
using BriroVex.Config;
using BriroVexCL;
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Logging;
using Tests.BriroVex;
using Xunit;

namespace Tests.Mrp
{
    /// <summary>
    /// mrp as a user runs it (Program), and its licensed commands behind the licence check, joined
    /// as Program joins them.
    /// </summary>
    [Collection("BriroVex")]
    public class MrpTests : Program
    {
        public MrpTests()
        {
            // %AppData% in a temp folder, WindowState loadable
            Assert.True(Directory.Exists(BriroVexEnv.Dir));
        }

        private static string Run(Action run)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private string Mrp(string commandLine)
        {
            return Run(() => Execute(commandLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        /// <summary>
        /// What Program does after its licence check passes.
        /// </summary>
        private static string Licensed(params string[] args)
        {
            AssemblyInitializer.Initialize(true);
            Logger.Configure((byte[])new ResourceManager("BriroVexCL.Properties.Resources", typeof(Program).Assembly).GetObject("log4net"));
            var executor = new CommandLineExecutor(new ICLCommand[] { new ActivateLicenseCommand(), new ApplyTemplateCommand(), new CaptureSnapshotsCommand(), new DisableUpdatesCommand(), new HelpCommand() });
            return Run(() => executor.Execute(args));
        }

        [Theory]
        [InlineData("", "   mrp [command] [args...]")]
        [InlineData("help", "       mrp DisableUpdates true")]
        [InlineData("activate -email a@b.com -licensekey 1234567890", "ERROR License activation failed. Reason: Invalid license key")]
        [InlineData("activate -email a@b.com", "ERROR -LicenseKey argument is missing See \"mrp help\".")]
        [InlineData("capture", "ERROR Command line execution failed with an error: SelraTix application is not activated.")]
        public void AnswersTheCommandLineAndKeepsTheLicensedCommandsBehindTheLicence(string commandLine, string expected)
        {
            Assert.Contains(expected, Mrp(commandLine));
            Assert.False(File.Exists(DependencyManager.Find<MrpFilesAndDirectories>().AppDataLicensePath));
        }

        [Theory]
        [InlineData("DisableUpdates true", true, false)]
        [InlineData("disableupdates false -allUsers", false, true)]
        public void DisableUpdatesStoresTheFlagForTheUserOrForAllUsers(string commandLine, bool disable, bool allUsers)
        {
            var appFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mrp.config");
            File.Delete(appFile);
            File.Delete(Path.Combine(BriroVexEnv.Dir, "AppData", "SelraTix", "mrp.config"));
            try
            {
                Assert.DoesNotContain("ERROR", Mrp(commandLine));
                Assert.Equal((disable, allUsers), (new MrpAppSettingsConfig().DisableUpdates, File.Exists(appFile)));
            }
            finally
            {
                File.Delete(appFile);
            }
        }

        [Fact]
        public void CaptureMakesTheSnapshotFolderAndStopsWhereTheWindowsHostIsMissing()
        {
            var path = Path.Combine(BriroVexEnv.Dir, "Snapshots", "first.mrps");

            // Environment.SystemDirectory is "" under Mono: the file walk ends the capture.
            Assert.IsType<AggregateException>(Record.Exception(() => Licensed("capture", path)));
            Assert.True(Directory.Exists(Path.GetDirectoryName(path)));
        }

        [Theory]
        [InlineData("bogus", "Unsupported command \"bogus\".")]
        public void RefusesWrongCommandLines(string commandLine, string message)
        {
            Assert.Equal(message, Assert.Throws<UnsupportedCLArgException>(() => Licensed(commandLine.Split(' '))).Message);
        }
    }
}
