/*
 * Builds a signtool command line for one file and runs it as a child process. The certificate
 * comes from one of three argument sets: a PFX file with its password, a store thumbprint, or the
 * Trusted Signing dlib with its manifest. Each public method only supplies those arguments. The
 * shared Sign method adds the digest, timestamp and description options, waits on the process
 * while watching the token and an optional deadline, and turns a non-zero exit code into a
 * SigningException carrying signtool's output. ConfigureBinaries sets the one folder used for both
 * signtool.exe and the dlib.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace SelraTix.Signature
{
    /// <summary>
    /// Microsoft's signtool.exe, which signs the files: the folder it is taken from.
    /// </summary>
    public static class SignTool
    {
        public static string BinariesDirectory { get; private set; }

        /// <summary>
        /// Without a configured folder the bare name is started, so the executable is found by the
        /// process-start search, which includes PATH.
        /// </summary>
        public static string SignToolPath => BinariesDirectory == null ? "signtool.exe" : Path.Combine(BinariesDirectory, "signtool.exe");

        /// <summary>
        /// Takes signtool.exe from the folder (the app's SignTool folder).
        /// </summary>
        public static void ConfigureBinaries(string directory)
        {
            // Kept in a static property, so the folder applies to every later call in the process;
            // setting null goes back to the bare names.
            BinariesDirectory = directory;
        }
    
        /// <summary>
        /// Signs with a PFX file and its password (signtool sign /f /p).
        /// </summary>
        public static void SignWithPathAndPassword(string file, string hashAlgorithm, string timeStampServerUrl, string certificatePath, string password,
            string description, string descriptionUrl, CancellationToken cancellationToken)
        {
            // No timeout is passed, so this waits until signtool exits or the token is cancelled.
            Sign(file, hashAlgorithm, timeStampServerUrl, description, descriptionUrl, null, cancellationToken,
                "/f", certificatePath, "/p", password);
        }

        /// <summary>
        /// Signs with a certificate of the user's or the machine's store found by its thumbprint (signtool sign /sha1 [/sm]).
        /// </summary>
        public static void SignWithThumbprint(string file, string hashAlgorithm, string timeStampServerUrl, string thumbprint, StoreLocation storeLocation,
            string description, string descriptionUrl, CancellationToken cancellationToken)
        {
            // /sm makes signtool search the machine store instead of the current user's, matching
            // the location FindCertificateByThumbprint reports for the certificate.
            if (storeLocation == StoreLocation.LocalMachine)
            {
                Sign(file, hashAlgorithm, timeStampServerUrl, description, descriptionUrl, null, cancellationToken, "/sha1", thumbprint, "/sm");
            }
            else
            {
                Sign(file, hashAlgorithm, timeStampServerUrl, description, descriptionUrl, null, cancellationToken, "/sha1", thumbprint);
            }
        }

        /// <summary>
        /// Signs through Trusted Signing: the dlib beside signtool (Azure.CodeSigning.Dlib.dll) reads the account from the manifest (/dlib /dmdf).
        /// </summary>
        public static void SignWithTrustedSigning(string file, string hashAlgorithm, string timeStampServerUrl, string manifestFile,
            string description, string descriptionUrl, TimeSpan? timeout, CancellationToken cancellationToken)
        {
            // The dlib path follows the same folder rule as SignToolPath.
            string dlib = BinariesDirectory == null ? "Azure.CodeSigning.Dlib.dll" : Path.Combine(BinariesDirectory, "Azure.CodeSigning.Dlib.dll");
            Sign(file, hashAlgorithm, timeStampServerUrl, description, descriptionUrl, timeout, cancellationToken, "/dlib", dlib, "/dmdf", manifestFile);
        }

        private static void Sign(string file, string hashAlgorithm, string timeStampServerUrl, string description, string descriptionUrl,
            TimeSpan? timeout, CancellationToken cancellationToken, params string[] certificateArguments)
        {
            var arguments = new StringBuilder("sign /v /fd ").Append(Quote(hashAlgorithm));
            foreach (string argument in certificateArguments)
            {
                // A value starting with / is taken as a switch and left bare; any other is quoted.
                // For example "/sha1", "AB CD", "/sm" becomes /sha1 "AB CD" /sm.
                arguments.Append(' ').Append(argument.StartsWith("/") ? argument : Quote(argument));
            }
            if (!string.IsNullOrEmpty(timeStampServerUrl))
            {
                // The timestamp digest (/td) reuses the file digest, so a SHA256 file digest also
                // asks the server for a SHA256 timestamp.
                arguments.Append(" /tr ").Append(Quote(timeStampServerUrl)).Append(" /td ").Append(Quote(hashAlgorithm));
            }
            if (!string.IsNullOrEmpty(description))
            {
                arguments.Append(" /d ").Append(Quote(description));
            }
            if (!string.IsNullOrEmpty(descriptionUrl))
            {
                arguments.Append(" /du ").Append(Quote(descriptionUrl));
            }
            // The file path goes last, after every option.
            arguments.Append(' ').Append(Quote(file));

            var startInfo = new ProcessStartInfo(SignToolPath, arguments.ToString())
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(startInfo))
            {
                var output = new StringBuilder();
                // Both streams feed one buffer from thread-pool callbacks, so appends are locked;
                // the null Data that marks the end of a stream is skipped.
                process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Without a timeout the deadline is DateTime.MaxValue, so only cancellation can
                // end the wait early.
                DateTime deadline = timeout.HasValue ? DateTime.UtcNow + timeout.Value : DateTime.MaxValue;
                // Polling every 200 ms lets cancellation and the deadline be noticed within about
                // that interval.
                while (!process.WaitForExit(200))
                {
                    if (cancellationToken.IsCancellationRequested || DateTime.UtcNow > deadline)
                    {
                        process.Kill();
                        process.WaitForExit();
                        // After the kill, a cancelled token throws OperationCanceledException;
                        // only when the deadline alone passed does the timeout SigningException
                        // follow.
                        cancellationToken.ThrowIfCancellationRequested();
                        throw new SigningException($"Signing {file} timed out.");
                    }
                }
                // The parameterless wait after the timed one also waits for the redirected streams
                // to drain, so the output is complete before it goes into the error message.
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new SigningException($"Signing {file} failed (signtool exit code {process.ExitCode}).{Environment.NewLine}{output}");
                }
            }
        }

        /// <summary>
        /// Only double quotes are escaped before the value is wrapped in quotes.
        /// </summary>
        private static string Quote(string value) => "\"" + value.Replace("\"", "\\\"") + "\"";
    }
}
