/*
 * Runs the firewall, DLL registration and per-user registry custom actions, then checks their
 * ActionResult and the command lines recorded in standin.log, which Calls reads. Exit codes come
 * from STANDIN_EXIT, which each test sets before running the action. The HKCU tests go through
 * RunHost in a separate Mono process that reads SIDs from the accounts file.
 */
using System;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;
using Firewall = FirewallException.CustomActions;
using Dlls = SelraTix.CustomActions.CustomAction;
using ApplyHkcu = ApplyHKCUForAllUsers.CustomActions;
using RemoveHkcu = RemoveHKCUForAllUsers.CustomActions;

namespace Tests.Net48.CustomActions
{
    public class ProcessTests : EnvCaTest
    {
        [Fact]
        public void FirewallExceptionAddsAndDeletesTheRule()
        {
            // "in, out" produces one add rule per direction. "domain, private" is passed as
            // "domain,private" without the space, and the quotes around App are absent from the
            // recorded name.
            var install = @"name=My ""App""|path=C:\Program Files\App\app.exe|direction=in, out|protocol=TCP|profile=domain, private|action=install";

            Assert.Equal(ActionResult.Success, Run(Firewall.FirewallException, install));
            Assert.Equal(ActionResult.Success, Run(Firewall.FirewallException, "name=My App|action=uninstall"));
            // The order matters: the two adds from the install come first, then the single delete
            // from the uninstall.
            Assert.Equal(new[]
            {
                @"netsh.exe [advfirewall] [firewall] [add] [rule] [enable=yes] [action=allow] [protocol=TCP] [Profile=domain,private] [direction=in] [name=My App] [program=C:\Program Files\App\app.exe]",
                @"netsh.exe [advfirewall] [firewall] [add] [rule] [enable=yes] [action=allow] [protocol=TCP] [Profile=domain,private] [direction=out] [name=My App] [program=C:\Program Files\App\app.exe]",
                "netsh.exe [advfirewall] [firewall] [delete] [rule] [name=My App]"
            }, Calls);
        }

        /// <summary>
        /// Per the rows: an install that exits 1 fails after one call, and an uninstall that exits
        /// 1 still succeeds while exit 2 fails. An empty path, or a missing direction, protocol or
        /// profile, fails without any call.
        /// </summary>
        [Theory]
        [InlineData("name=A|path=a.exe|direction=in|protocol=any|profile=any|action=install", "1", ActionResult.Failure, 1)]
        [InlineData("name=A|path=a.exe|direction=in|protocol=any|profile=any|action=uninstall", "0", ActionResult.Success, 0)]
        [InlineData("name=A|path=|direction=in|protocol=any|profile=any|action=install", "0", ActionResult.Failure, 0)]
        [InlineData("name=A|action=uninstall", "1", ActionResult.Success, 1)]
        [InlineData("name=A|action=uninstall", "2", ActionResult.Failure, 1)]
        [InlineData("name=A|action=install", "0", ActionResult.Failure, 0)]
        [InlineData("name=A|path=a.exe|action=install", "0", ActionResult.Failure, 0)]
        public void FirewallExceptionFollowsTheActionAndExitCode(string data, string exitCode, ActionResult expected, int calls)
        {
            Environment.SetEnvironmentVariable("STANDIN_EXIT", exitCode);

            Assert.Equal(expected, Run(Firewall.FirewallException, data));
            Assert.Equal(calls, Calls.Length);
        }

        [Fact]
        public void RegisterDllAndUnregisterDllRunRegsvr32()
        {
            // The doubled '|' leaves an empty entry that produces no call, so there are two
            // regsvr32 runs. A path with spaces stays a single argument.
            Assert.Equal(ActionResult.Success, Run(Dlls.RegisterDll, @"C:\App\a.dll||C:\App Dir\b.dll"));
            Assert.Equal(ActionResult.Success, Run(Dlls.UnregisterDll, @"C:\App\a.dll"));
            Assert.Equal(new[] { @"regsvr32 [/s] [C:\App\a.dll]", @"regsvr32 [/s] [C:\App Dir\b.dll]", @"regsvr32 [/s] [/u] [C:\App\a.dll]" }, Calls);
            // Each command is also written to the session log.
            Assert.Contains(@"regsvr32 [/s] [/u] [C:\App\a.dll]", Session.LogLines);
        }

        /// <summary>
        /// Exit code 5 stops the run at the first DLL, so only one call is made. Empty data fails
        /// without any call.
        /// </summary>
        [Theory]
        [InlineData("a.dll|b.dll", "5", 1)]
        [InlineData("", "0", 0)]
        public void RegisterDllFailsOnAnErrorOrNoDlls(string data, string exitCode, int calls)
        {
            Environment.SetEnvironmentVariable("STANDIN_EXIT", exitCode);

            Assert.Equal(ActionResult.Failure, Run(Dlls.RegisterDll, data));
            Assert.Equal(calls, Calls.Length);
        }

        // 002 starts reg.exe at C:\Windows\system32, where .ci/run links the stand-in (see README); each SID
        // from the WMI stand-in's accounts gets an import of its own.
        [Theory]
        [InlineData(typeof(ApplyHkcu), nameof(ApplyHkcu.ApplyHKCUForAllUsers), "")]
        [InlineData(typeof(RemoveHkcu), nameof(RemoveHkcu.RemoveHKCUForAllUsers), "-")]
        public void HkcuForAllUsersImportsIntoEachProfileAndAccount(Type customActions, string method, string delete)
        {
            // Three profiles are created, two of them with NTUSER.DAT, and the accounts file lists
            // two accounts, each with a SID.
            MakeProfiles();
            Write("accounts", "alice S-1-5-21-1-2-3-1001\nbob S-1-5-21-1-2-3-1002\n");

            Assert.Contains("ActionResult: Success", RunHost(customActions, method, @"[HKEY_CURRENT_USER\Software\Selra]"));
            // Splitting on brackets takes the first bracketed argument, the reg verb. Each of the
            // first two hives must run load, import and unload in that order.
            Assert.Equal(new[] { "load", "import", "unload", "load", "import", "unload" }, Calls.Where(c => c.StartsWith("reg.exe")).Take(6).Select(c => c.Split('[', ']')[1]));
            // Only the two profiles that have an NTUSER.DAT have their hives loaded.
            Assert.Equal(2, Calls.Count(c => c.EndsWith("NTUSER.DAT]")));
            // Each account's SID gets its own key under HKEY_USERS. For removal the key carries a
            // leading '-', which is the .reg syntax for deleting a key.
            Assert.Contains($@"[{delete}HKEY_USERS\S-1-5-21-1-2-3-1001\Software\Selra]", Calls);
            Assert.Contains($@"[{delete}HKEY_USERS\S-1-5-21-1-2-3-1002\Software\Selra]", Calls);
        }
    }
}
