using System;
using System.IO;
using System.Linq;
using SelraTix.CLBase;
using SelraTix.Intune;
using SelraTix.Intune.Config;
using SelraTix.Toolbox.CL;
using Xunit;

namespace Tests.Intune
{
    public class IntunewinCommandsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly CommandLineExecutor _executor;

        public IntunewinCommandsTests()
        {
            // The Content Prep Tool stand-in is built beside the tests; explorer.exe is a stand-in in stubs/bin.
            var settings = new IntuneSettings();
            settings.Convert.MSPrepToolFolder = AppDomain.CurrentDomain.BaseDirectory;
            var stubsBin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/bin"));
            Environment.SetEnvironmentVariable("PATH", stubsBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            _executor = new CommandLineExecutor(new ICLCommand[]
            {
                new IntunewinConvertCommand(settings, new IntunewinFileBuilder(settings)),
                new IntunewinExtractCommand()
            });
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void ConvertsSetupFolderAndExtractsItBack()
        {
            var setupDir = Directory.CreateDirectory(Path.Combine(_dir, "MyApp")).FullName;
            Directory.CreateDirectory(Path.Combine(setupDir, "bin"));
            File.WriteAllText(Path.Combine(setupDir, "setup.cmd"), "@echo off\r\necho install\r\n");
            File.WriteAllBytes(Path.Combine(setupDir, "bin", "payload.dat"), Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray());

            _executor.Execute(new[] { "intunewin-convert", Path.Combine(setupDir, "setup.cmd"), "-waitOnError" });
            var package = Path.Combine(_dir, "setup.intunewin");
            Assert.True(File.Exists(package));

            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                _executor.Execute(new[] { "intunewin-extract", package });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("\rExtracting 100%", output.ToString());
            foreach (var file in new[] { "setup.cmd", "bin/payload.dat" })
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(setupDir, file)), File.ReadAllBytes(Path.Combine(_dir, "setup", file)));
            }
        }

        [Theory]
        [InlineData("intunewin-convert", null, "Path argument is missing.")]
        [InlineData("intunewin-extract", null, "Path argument is missing.")]
        [InlineData("intunewin-convert", "missing.exe", "File does not exist - 'missing.exe'.")]
        [InlineData("intunewin-extract", "missing.intunewin", "File does not exist - 'missing.intunewin'.")]
        [InlineData("intunewin-extract", "setup.cmd", "File is not an .intunewin package")]
        public void RefusesBadPaths(string command, string file, string message)
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "setup.cmd"), "echo");
            var args = file == null ? new[] { command, "-waitOnError" } : new[] { command, Path.Combine(_dir, file) };
            var error = Assert.ThrowsAny<Exception>(() => _executor.Execute(args));
            Assert.Contains(message.Replace("'missing", "'" + Path.Combine(_dir, "missing")), error.Message);
        }
    }
}
