using SelraTix.Commons;
using SelraTix.Intune.Config;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace SelraTix.Intune
{
    /// <summary>
    /// Builds .intunewin files with Microsoft's Win32 Content Prep Tool (IntuneWinAppUtil.exe) from
    /// IntuneSettings.Convert.MSPrepToolFolder. The setup file's folder is packed into
    /// &lt;setup file name&gt;.intunewin in the folder that holds the setup folder.
    /// </summary>
    public class IntunewinFileBuilder : IIntunewinFileBuilder
    {
        private readonly IntuneSettings _intuneSettings;

        public IntunewinFileBuilder(IntuneSettings intuneSettings)
        {
            _intuneSettings = intuneSettings;
        }

        public Task<string> Build(string setupPath)
        {
            return Task.Run(() =>
            {
                var setupFile = Path.GetFullPath(setupPath);
                var setupDir = Path.GetDirectoryName(setupFile);
                var outputDir = Path.GetDirectoryName(setupDir) ?? setupDir;
                var tool = Path.Combine(Path.GetFullPath(Environment.ExpandEnvironmentVariables(_intuneSettings.Convert.MSPrepToolFolder)), "IntuneWinAppUtil.exe");
                var args = $"-c \"{setupDir}\" -s \"{Path.GetFileName(setupFile)}\" -o \"{outputDir}\" -q";

                // The tool is a .NET Framework program: off Windows it runs under Mono.
                var startInfo = Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? new ProcessStartInfo(tool, args)
                    : new ProcessStartInfo("mono", $"\"{tool}\" {args}");
                startInfo.UseShellExecute = false;

                using (var process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    var intunewinPath = Path.Combine(outputDir, Path.GetFileNameWithoutExtension(setupFile) + ".intunewin");
                    if (process.ExitCode != 0 || !File.Exists(intunewinPath))
                    {
                        throw new AppRuntimeException($"Microsoft-Win32-Content-Prep-Tool failed with exit code {process.ExitCode}.");
                    }

                    return intunewinPath;
                }
            });
        }
    }
}
