/*
 * Extracts one or more .intunewin files named on the command line, validating every path before
 * any extraction starts. Each file is opened and extracted with a progress callback that rewrites
 * a single console line during the extracting and decoding stages. The file is cleaned up
 * afterwards whether or not extraction succeeded. The first failure is rethrown and stops the
 * remaining files.
 */
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Intune;
using SelraTix.Logging;
using System;
using System.IO;
using System.Linq;

namespace SelraTix.Toolbox.CL
{
    public class IntunewinExtractCommand : SelraTix.CLBase.CLCommand
    {
        public override string[] Commands => new[] { "intunewin-extract" };

        public override void Execute(string[] args)
        {
            // Same filtering as the convert command: args[0] is the command name, and the wait and
            // debug switches are removed by exact match.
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
            }

            for (var i = 0; i < commandArgsWithoutSysParams.Count; i++)
            {
                var intunewinPath = commandArgsWithoutSysParams[i];

                IntunewinFile intunewinFile = null;

                var intuneProgressCallback = new IntuneProgressCallback(callback =>
                {
                    var intuneCallback = (IntuneProgressCallback)callback;

                    if (intuneCallback.CurrentStage?.Name == "Extracting"
                        || intuneCallback.CurrentStage?.Name == "Decoding")
                    {
                        // The leading carriage return overwrites the line in place. Progress is a
                        // fraction, so 0.456 prints as 46%.
                        Console.Write($"\rExtracting {Math.Round(callback.Progress * 100)}%");
                    }
                    else
                    {
                        Logger.Info(callback.Message);
                    }
                });

                try
                {
                    intunewinFile = IntunewinFile.Open(intunewinPath);

                    intunewinFile.Extract(intuneProgressCallback);
                    // Ends the in-place progress line so that later log output starts on a fresh
                    // line.
                    Console.WriteLine();
                }
                catch
                {
                    // The progress line is closed before rethrowing so the error message does not
                    // run onto it, and the bare throw keeps the original stack trace.
                    if (intuneProgressCallback.CurrentStage?.Name == "Extracting"
                        || intuneProgressCallback.CurrentStage?.Name == "Decoding")
                    {
                        Console.WriteLine();
                    }

                    throw;
                }
                finally
                {
                    // intunewinFile is still null when Open threw, so there is nothing to clean up
                    // in that case.
                    intunewinFile?.Cleanup();
                }

                // A blank separator is logged between files but not after the last one.
                if (i < commandArgsWithoutSysParams.Count - 1)
                {
                    Logger.Info(Environment.NewLine);
                }
            }
        }
    }
}
