using System;
using System.IO;
using System.Linq;
using System.Resources;
using BriroVex;
using BriroVex.Config;
using BriroVexCL;
using Database = Microsoft.Deployment.WindowsInstaller.Database;
using Microsoft.Win32;
using ProtoBuf;
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Logging;
using Tests.BriroVex;
using Xunit;
using S = Tests.BriroVex.SnapshotDiffTests;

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
            var executor = new CommandLineExecutor(new ICLCommand[] { new ActivateLicenseCommand(), new ApplyTemplateCommand(), new BuildMsiCommand(), new CaptureSnapshotsCommand(), new DisableUpdatesCommand(), new HelpCommand(), new MsixValidateCommand() });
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

        /// <summary>
        /// Two snapshots (plain protobuf, as mrp reads first), before and after App\a.txt and a key, and an MSI path.
        /// </summary>
        private static object[] Snapshots()
        {
            Directory.CreateDirectory(Path.Combine(BriroVexEnv.Dir, "App"));
            File.WriteAllText(Path.Combine(BriroVexEnv.Dir, "App", "a.txt"), "a");
            var snapshots = new[] { S.Snap(), S.Snap(S.File(BriroVexEnv.Win("App"), 1, true), S.File(BriroVexEnv.Win("App", "a.txt"), 1), S.Reg(@"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\App", ("v", RegistryValueKind.String, "1"))) };
            return snapshots.Select((snapshot, i) =>
            {
                var path = Path.Combine(BriroVexEnv.Dir, i + ".mrps");
                using (var file = File.Create(path)) Serializer.Serialize(file, snapshot);
                return (object)path;
            }).Concat(new[] { Path.Combine(BriroVexEnv.Dir, "out", "App.msi") }).ToArray();
        }

        [Fact]
        public void BuildMakesAnMsiOfWhatTheSecondSnapshotAdds()
        {
            var paths = Snapshots();
            Assert.Contains("Build completed successfully", Licensed(string.Format("build -FirstSnapshot {0} -SecondSnapshot {1} -outside -x64 -Compression max -CabSize 1 -MsiPath {2}", paths).Split(' ')));

            using (var db = new Database((string)paths[2]))
            {
                Assert.Equal(new[] { "a.txt" }, db.ExecuteStringQuery("SELECT `FileName` FROM `File`"));
                Assert.Equal(new[] { @"SOFTWARE\Vendor\App", "v", "1" }, db.ExecuteStringQuery("SELECT `Key`, `Name`, `Value` FROM `Registry`"));
                Assert.Equal(new[] { "Disk.cab" }, db.ExecuteStringQuery("SELECT `Cabinet` FROM `Media`"));
            }
            Assert.True(File.Exists(Path.Combine(BriroVexEnv.Dir, "out", "Disk.cab")));
        }

        [Fact]
        public void MsixValidateStopsAtTheRulesThatCannotBeLoadedHere()
        {
            var paths = Snapshots();
            var csv = Path.Combine(BriroVexEnv.Dir, "out", "results.csv");

            Assert.Contains("Validation will not be executed.", Licensed("msixValidate", "-FirstSnapshot", (string)paths[0], "-SecondSnapshot", (string)paths[1], "-OutputPath", csv));
            Assert.False(File.Exists(csv));
        }

        [Fact]
        public void BuildReadsASnapshotThatAnotherReaderHoldsOpen()
        {
            var paths = Snapshots();

            using (File.OpenRead((string)paths[1]))
            {
                Assert.Contains("Build completed successfully", Licensed(string.Format("build -FirstSnapshot {0} -SecondSnapshot {1} -inside -x64 -Compression none -MsiPath {2}", paths).Split(' ')));
            }
        }

        [Theory]
        [InlineData("bogus", "Unsupported command \"bogus\".")]
        [InlineData("build -FirstSnapshot {0} -inside -x86", "-SecondSnapshot argument is missing")]
        [InlineData("build -FirstSnapshot {0} -SecondSnapshot {1} -inside -x86 -Compression huge", "Unsupported compression level specified. Allowed values are none, min, normal, max.")]
        public void RefusesWrongCommandLines(string commandLine, string message)
        {
            Assert.Equal(message, Assert.Throws<UnsupportedCLArgException>(() => Licensed(string.Format(commandLine, Snapshots()).Split(' '))).Message);
        }
    }
}
