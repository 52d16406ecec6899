/*
 * Converts each setup file named on the command line into an .intunewin package through the
 * injected builder, then opens Explorer with the new file selected. Paths are checked one at a
 * time inside the loop. As a result, a bad path fails only after every earlier path has already
 * been converted.
 */
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Intune;
using SelraTix.Intune.Config;
using SelraTix.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SelraTix.Toolbox.CL
{
    public class IntunewinConvertCommand : SelraTix.CLBase.CLCommand
    {
        private readonly IntuneSettings _intuneSettings;
        private readonly IIntunewinFileBuilder _intunewinFileBuilder;

        public IntunewinConvertCommand(IntuneSettings intuneSettings, IIntunewinFileBuilder intunewinFileBuilder)
        {
            _intuneSettings = intuneSettings;
            _intunewinFileBuilder = intunewinFileBuilder;
        }

        public override string[] Commands => new[] { "intunewin-convert" };

        public override void Execute(string[] args)
        {
            // args[0] is the command name itself. The wait and debug switches are dropped by
            // exact, case-sensitive match, and every other argument counts as a path.
            var commandArgsWithoutSysParams = args
                .Skip(1)
                .Where(arg => !string.Equals(arg, Program.WaitParam.ArgName, StringComparison.Ordinal))
                .Where(arg => !string.Equals(arg, Program.DebugParam.ArgName, StringComparison.Ordinal))
                .ToList();

            if (commandArgsWithoutSysParams.IsEmpty())
            {
                throw new UnsupportedCLArgException($"Path argument is missing.");
            }

            foreach (var originalPath in commandArgsWithoutSysParams)
            {
                if (!Uri.TryCreate(originalPath, UriKind.RelativeOrAbsolute, out var _))
                {
                    throw new UnsupportedCLArgException($"Provided path argument is not a valid path - '{originalPath}'.");
                }

                if (!File.Exists(originalPath))
                {
                    throw new UnsupportedCLArgException($"File does not exist - '{originalPath}'.");
                }

                // The tool folder from settings is expanded and made absolute here only for the
                // log line; the builder receives just the setup path.
                var mspToolDir = Path.GetFullPath(Environment.ExpandEnvironmentVariables(_intuneSettings.Convert.MSPrepToolFolder));
                Logger.Info($"Using Microsoft-Win32-Content-Prep-Tool from '{mspToolDir}' directory.");

                // The build is waited on synchronously, so each file finishes before the next one
                // starts, and a build exception ends the loop.
                var intunewinFilePath = _intunewinFileBuilder.Build(originalPath).GetAwaiter().GetResult();

                Logger.Info($"Converted successfully at '{intunewinFilePath}'.");

                // The using block only releases the Process handle; Explorer is not waited on.
                using (Process.Start("explorer.exe", $"/select,\"{intunewinFilePath}\""))
                {
                }
            }
        }
    }
}
