using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;

namespace Tests.Net48.CustomActions
{
    // Each test gets a folder of its own; Run calls a custom action as Windows Installer would.
    public abstract class CaTest : IDisposable
    {
        protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ca-" + Guid.NewGuid().ToString("N"))).FullName;
        protected Session Session;

        protected ActionResult Run(Func<Session, ActionResult> customAction, string data)
        {
            Session = new Session(data);
            return customAction(Session);
        }

        protected string F(string name) => Path.Combine(Dir, name);

        protected string Write(string name, string text)
        {
            File.WriteAllText(F(name), text);
            return F(name);
        }

        public void Dispose() => Directory.Delete(Dir, true);
    }

    // Tests that set process-wide variables (PATH, SYSTEMDRIVE, the stand-ins' STANDIN_LOG and STANDIN_EXIT) run alone.
    [CollectionDefinition("Environment", DisableParallelization = true)]
    public class EnvironmentCollection
    {
    }

    [Collection("Environment")]
    public abstract class EnvCaTest : CaTest
    {
        private static readonly DirectoryInfo Root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

        static EnvCaTest()
        {
            while (!Directory.Exists(Path.Combine(Root.FullName, "stubs", "WindowsTools"))) Root = Root.Parent;
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root.FullName, "stubs", "WindowsTools") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        protected EnvCaTest()
        {
            Environment.SetEnvironmentVariable("SYSTEMDRIVE", Dir);
            Environment.SetEnvironmentVariable("STANDIN_LOG", F("standin.log"));
            Environment.SetEnvironmentVariable("STANDIN_EXIT", null);
        }

        // Runs a custom action through the example host in a Mono of its own, with the WMI stand-in on MONO_PATH
        // answering the accounts in the file "accounts" (as the README's runs do): returns what the host printed.
        protected string RunHost(Type customActions, string method, string data)
        {
            var bin = Path.Combine("bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48");
            var host = Path.Combine(Root.FullName, "stubs", "CustomActionHost", bin, "CustomActionHost.exe");
            var start = new ProcessStartInfo("mono", $"\"{host}\" \"{customActions.Assembly.Location}\" {method} \"{data}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_PATH"] = Path.Combine(Root.FullName, "stubs", "System.Management", bin);
            start.EnvironmentVariables["STANDIN_WMI_ACCOUNTS"] = F("accounts");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        // The command lines the stand-ins got, one a line.
        protected string[] Calls => File.Exists(F("standin.log")) ? File.ReadAllLines(F("standin.log")) : new string[0];

        // Profiles under %SYSTEMDRIVE%\Users: alice and Default have an NTUSER.DAT, Public has none.
        protected void MakeProfiles(string withFile = null)
        {
            foreach (var user in new[] { "alice", "Default", "Public" })
            {
                var profile = Directory.CreateDirectory(Path.Combine(Dir, "Users", user)).FullName;
                if (user != "Public") File.WriteAllText(Path.Combine(profile, "NTUSER.DAT"), "");
                if (withFile != null) Directory.CreateDirectory(Path.Combine(profile, withFile));
            }
        }

        protected string[] ProfilesWith(string relativePath) =>
            new[] { "alice", "Default", "Public" }.Where(u => File.Exists(Path.Combine(Dir, "Users", u, relativePath)) || Directory.Exists(Path.Combine(Dir, "Users", u, relativePath))).ToArray();
    }
}
