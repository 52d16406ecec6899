/*
 * Windows Installer custom actions that register or unregister a list of DLLs by running regsvr32
 * once per path. Both entry points hand a switch string to Execute, which reads the pipe-separated
 * paths from CustomActionData, runs each one through RunProcess, logs the captured output and
 * stops at the first nonzero exit code. RunProcess gathers standard output and error lines into
 * one builder through ReadOutput.
 */
using System;
using System.Diagnostics;
using System.Text;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.CustomActions
{
    public class CustomAction
    {
        [CustomAction]
        public static ActionResult RegisterDll(Session session)
        {
            // The /s switch keeps regsvr32 from showing message boxes during install.
            return Execute(session, "/s");
        }

        [CustomAction]
        public static ActionResult UnregisterDll(Session session)
        {
            // Adding /u makes regsvr32 unregister instead.
            return Execute(session, "/s /u");
        }

        private static ActionResult Execute(Session session, string commandArgs)
        {
            session.Log("Begin MP_RegisterDll");

            string dllPathsAsString = session.CustomActionData.ToString();

            // An empty list is treated as failure, so no process is started.
            if(string.IsNullOrEmpty(dllPathsAsString))
            {
                session.Log("List of dlls to register is not set.");
                return ActionResult.Failure;
            }

            // For example, "a.dll||b.dll" yields two paths, because the empty entry is dropped.
            string[] dllPaths = dllPathsAsString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var dllPath in dllPaths)
            {          
                // Quoting the path keeps one with spaces as a single argument.
                var dllArgs = commandArgs + " \"" + dllPath + "\"";

                session.Log("Executing process: regsvr32 " + dllArgs);

                StringBuilder output;
                var exitCode = RunProcess("regsvr32", dllArgs, out output);

                session.Log($"Finished executing process: regsvr32 {dllArgs} with exit code: {exitCode}");

                if (output.Length > 0)
                {
                    var outputAsString = output.ToString();
                    if (!string.IsNullOrEmpty(outputAsString))
                    {
                        session.Log(outputAsString);
                    }
                }

                // DLLs already handled stay registered, and later paths are not attempted.
                if (exitCode != 0)
                {
                    return ActionResult.Failure;
                }
            }

            session.Log("End MP_RegisterDll");

            return ActionResult.Success;
        }

        private static int RunProcess(string executable, string arguments, out StringBuilder outputBuilder)
        {
            var localOutputBuilder = new StringBuilder();
            
            var processStartInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                Arguments = arguments,
                FileName = executable
            };

            using (var process = new Process { EnableRaisingEvents = true, StartInfo = processStartInfo })
            {
                process.OutputDataReceived += (o, e) => ReadOutput(e, localOutputBuilder);
                process.ErrorDataReceived += (o, e) => ReadOutput(e, localOutputBuilder);

                process.Start();

                // Asynchronous reads can only begin after Start.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Without a timeout this also waits for the redirected streams to be drained.
                process.WaitForExit();

                process.CancelOutputRead();
                process.CancelErrorRead();

                outputBuilder = localOutputBuilder;
                return process.ExitCode;
            }
        }

        private static void ReadOutput(DataReceivedEventArgs e, StringBuilder outputBuilder)
        {
            var outputMessage = e.Data;

            // A null Data marks end of stream; lines are appended without separators, so they run
            // together.
            if (!string.IsNullOrEmpty(outputMessage))
            {
                outputBuilder.Append(outputMessage);
            }
        }
    }
}
