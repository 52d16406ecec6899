using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Deployment.WindowsInstaller;

namespace FirewallException
{
    /// <summary>
    /// Contains custom actions for the MSI installer.
    /// These custom actions are used to administer firewall policies.
    /// </summary>
    public class CustomActions
    {
        /// <summary>
        /// OutputBuilder is used to store the output of the process being executed.
        /// </summary>
        public static StringBuilder OutputBuilder;

        /// <summary>
        /// FirewallException is used to modify a Windows firewall policy.
        /// </summary>
        /// <param name="session">This is an instance of the current WiX Toolset session.</param>
        [CustomAction]
        public static ActionResult FirewallException(Session session)
        {
            session.Log("Begin FirewallException");

            try
            {
                string netsh = "netsh.exe";
                string customActionData = session.CustomActionData.ToString();

                string[] parameters = customActionData.Split('|');
                if (parameters.Length == 6)
                {
                    // Set all the parts of the command
                    string exceptionName = Regex.Split(parameters[0], "name=", RegexOptions.IgnoreCase)[1];
                    string appPath = Regex.Split(parameters[1], "path=", RegexOptions.IgnoreCase)[1];
                    string direction = Regex.Split(parameters[2], "direction=", RegexOptions.IgnoreCase)[1];
                    string protocol = Regex.Split(parameters[3], "protocol=", RegexOptions.IgnoreCase)[1];
                    string profile = Regex.Split(parameters[4], "profile=", RegexOptions.IgnoreCase)[1];
                    string action = Regex.Split(parameters[5], "action=", RegexOptions.IgnoreCase)[1];

                    if (IsNotEmpty(exceptionName) && IsNotEmpty(appPath) && IsNotEmpty(direction) && IsNotEmpty(protocol) && IsNotEmpty(profile) && IsNotEmpty(action))
                    {
                        // Install
                        if (string.Equals(action, "install", StringComparison.OrdinalIgnoreCase))
                        {
                            string[] directions = Regex.Split(direction, ",", RegexOptions.IgnoreCase);
                            foreach (string dir in directions)
                            {
                                // Execute the command to create the firewall policy
                                int returnCode = RunProcess(netsh, "advfirewall firewall add rule enable=yes action=allow protocol=" + SanitizeArgument(protocol, false) + " Profile=" + SanitizeArgument(profile, false) + " direction=" + SanitizeArgument(dir, false) + " name=\"" + SanitizeArgument(exceptionName, true) + "\" program=\"" + SanitizeArgument(appPath, true) + "\"", session);
                                if (returnCode != 0)
                                {
                                    return ActionResult.Failure;
                                }
                            }
                        }
                    }
                    else
                    {
                        session.Log("Parameters could not be parsed.");
                        return ActionResult.Failure;
                    }
                }
                else if (parameters.Length == 2)
                {
                    // Set all the parts of the command
                    string exceptionName = Regex.Split(parameters[0], "name=", RegexOptions.IgnoreCase)[1];
                    string action = Regex.Split(parameters[1], "action=", RegexOptions.IgnoreCase)[1];

                    if (IsNotEmpty(exceptionName) && IsNotEmpty(action))
                    {
                        // Uninstall
                        if (string.Equals(action, "uninstall", StringComparison.OrdinalIgnoreCase))
                        {
                            // Execute the command to remove the firewall policy
                            int returnCode = RunProcess(netsh, "advfirewall firewall delete rule name=\"" + SanitizeArgument(exceptionName, true) + "\"", session);
                            // Fail unless the return code is zero (success) or 1 (firewall policy not found)
                            if (returnCode != 0 && returnCode != 1)
                            {
                                return ActionResult.Failure;
                            }
                        }
                        else
                        {
                            session.Log("Parameters action not be parsed.");
                            return ActionResult.Failure;
                        }
                    }
                    else
                    {
                        session.Log("Parameters could not be parsed.");
                        return ActionResult.Failure;
                    }
                }
                else
                {
                    session.Log("Incorrect number of parameters " + customActionData);
                    return ActionResult.Failure;
                }
            }
            catch (Exception e)
            {
                session.Log("Error occurred in FirewallException: " + e.Message);
                return ActionResult.Failure;
            }

            session.Log("End FirewallException");
            return ActionResult.Success;
        }

        /// <summary>
        /// Validates whether a string is empty or not.
        /// </summary>
        /// <param name="stringValue">The string to validate.</param>
        /// <returns>Returns true if the string is not empty or false if it has no character.</returns>
        public static bool IsNotEmpty(string stringValue)
        {
            return stringValue != null && stringValue != String.Empty;
        }

        /// <summary>
        /// Removes characters that would let a value break out of its place in the command line.
        /// </summary>
        /// <param name="value">The value to place in the command line.</param>
        /// <param name="quoted">Whether the value is enclosed in quotes, so that spaces are allowed.</param>
        /// <returns>Returns the value without double quotes, and without whitespace when it is not quoted.</returns>
        private static string SanitizeArgument(string value, bool quoted)
        {
            if (value == null)
            {
                return value;
            }

            string result = value.Replace("\"", String.Empty);
            if (!quoted)
            {
                result = Regex.Replace(result, @"\s", String.Empty);
            }
            return result;
        }

        /// <summary>
        /// Executes a process and logs the output of the process.
        /// </summary>
        /// <param name="executable">The path to the application to execute.</param>
        /// <param name="arguments">The arguments to pass to the application being executed.</param>
        /// <param name="session">The current WiX Toolset session.</param>
        /// <returns>Returns the exit code from the process.</returns>
        public static int RunProcess(string executable, string arguments, Session session)
        {
            session.Log("Executing process " + executable + " " + arguments);

            OutputBuilder = new StringBuilder();

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardInput = true;
            psi.UseShellExecute = false;
            psi.Arguments = arguments;
            psi.FileName = executable;

            using (Process p = new Process())
            {
                p.StartInfo = psi;
                p.EnableRaisingEvents = true;
                p.OutputDataReceived += (sender, e) => { OutputBuilder.Append(e.Data); };
                p.Start();
                p.BeginOutputReadLine();
                p.WaitForExit();
                p.CancelOutputRead();

                if (OutputBuilder != null)
                {
                    string processOutput = OutputBuilder.ToString();
                    if (processOutput != null && processOutput != String.Empty)
                    {
                        session.Log(processOutput);
                    }
                    OutputBuilder.Clear();
                }

                session.Log("Finished executing process " + executable + " " + arguments + " with exit code:" + p.ExitCode.ToString());
                return p.ExitCode;
            }
        }

    }
}
