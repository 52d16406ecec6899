/*
 * Deletes the registry keys named in the installer's custom action data from every user's hive,
 * not just the current one. The .reg text from CustomActionData is rewritten into key-deletion
 * sections and applied with reg.exe three times: to offline profile hives mounted under a fixed
 * HKEY_USERS name, then per local account SID, then per SID hive already loaded in HKEY_USERS.
 */
namespace RemoveHKCUForAllUsers {
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Management;
  using Microsoft.Deployment.WindowsInstaller;

  public class CustomActions {

    // This method removes HKCU for all users on machine.
    [CustomAction]
    public static ActionResult RemoveHKCUForAllUsers(Session session) {
      // The path is built before the try so that the finally block can delete the shared .reg file
      // on every exit, including the early failure return.
      var tempFile = Path.GetTempPath() + Guid.NewGuid().ToString() + ".reg";
      try {
        session.Log("Begin RemoveHKCUForAllUsers");

        String registryContent = session.CustomActionData.ToString();
        // Section headers become deletions under the mount point, e.g.
        // "[HKEY_CURRENT_USER\Software\X]" becomes
        // "[-HKEY_USERS\RemoveHKCUForAllUsers\Software\X]", and the leading minus makes reg import
        // delete that key.
        registryContent = registryContent.Replace(@"[HKEY_CURRENT_USER", @"[-HKEY_USERS\RemoveHKCUForAllUsers");

        if (registryContent != null) {
          File.WriteAllLines(tempFile, new string[] {registryContent});
        }
        else {
          session.Log("Registry file content is not set.");
          return ActionResult.Failure;
        }

        var userDirectory = Environment.ExpandEnvironmentVariables(@"%SYSTEMDRIVE%\Users\");
        var users = Directory.GetDirectories(userDirectory);
        foreach (var user in users) {
          var dir = new DirectoryInfo(user);
          // Only profile folders that contain an NTUSER.DAT hive and are not one of the listed
          // built-in or default names are processed.
          if (!string.Equals(dir.Name, "newuser", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(dir.Name, "all users", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(dir.Name, "default user", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(dir.Name, "default user.original", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(dir.Name, "localservice", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(dir.Name, "networkservice", StringComparison.OrdinalIgnoreCase) && File.Exists(Path.Combine(Path.Combine(userDirectory, dir.Name), "NTUSER.DAT"))) {
            session.Log($@"Importing registry for:{dir.Name}");
            // Load, import and unload must run in this order, because the rewritten headers point
            // at the mount name, which only exists while the hive is loaded.
            RunProcess("reg.exe", $@"load HKEY_USERS\RemoveHKCUForAllUsers ""{Path.Combine(Path.Combine(userDirectory, dir.Name), "NTUSER.DAT")}""");
            RunProcess("reg.exe", $@"import ""{tempFile}""");
            RunProcess("reg.exe", $@"unload HKEY_USERS\RemoveHKCUForAllUsers");
          }
        }

        var sidTempFile = string.Empty;
        using (var searcher = new ManagementObjectSearcher("Select * from Win32_UserAccount Where AccountType = 512 AND LocalAccount = 1"))
        using (var collection = searcher.Get()) {
          foreach(ManagementObject user in collection) {
            sidTempFile = Path.GetTempPath() + Guid.NewGuid().ToString() + ".reg";
            foreach (var property in user.Properties) {
              if (property.Name.Equals("SID", StringComparison.OrdinalIgnoreCase)) {
                session.Log("Importing registry for SID:" + property.Value);
                // The mount name is swapped for the account's SID, so the same deletions hit
                // HKEY_USERS\<SID> directly.
                File.WriteAllLines(sidTempFile, new string[] { registryContent.Replace(@"[-HKEY_USERS\RemoveHKCUForAllUsers", $@"[-HKEY_USERS\{ property.Value }") });
                RunProcess("reg.exe", $@"import ""{sidTempFile}""");
                File.Delete(sidTempFile);
              }
            }
          }
        }

        var userKeys = Microsoft.Win32.Registry.Users.GetSubKeyNames();
        // Keeps loaded user hives whose names start with the two SID prefixes, and skips their
        // "_Classes" companion hives.
        var sidList = Array.FindAll(userKeys, str => (str.StartsWith("S-1-12-1-", StringComparison.OrdinalIgnoreCase) || str.StartsWith("S-1-5-21-", StringComparison.OrdinalIgnoreCase)) && !str.EndsWith("_Classes", StringComparison.OrdinalIgnoreCase));
        foreach (var sid in sidList) {
          sidTempFile = Path.GetTempPath() + Guid.NewGuid().ToString() + ".reg";
          File.WriteAllLines(sidTempFile, new string[] { registryContent.Replace(@"[-HKEY_USERS\RemoveHKCUForAllUsers", $@"[-HKEY_USERS\{sid}") });
          session.Log("Importing registry for SID:" + sid);
          RunProcess("reg.exe", $@"import ""{sidTempFile}""");
          File.Delete(sidTempFile);
        }

      } catch(Exception e) {
        session.Log("Error occurred in RemoveHKCUForAllUsers: "+ e.Message);
        return ActionResult.Failure;
      }
      finally {
        File.Delete(tempFile);
      }
      session.Log("End RemoveHKCUForAllUsers");
      return ActionResult.Success;
    }

    public static void RunProcess(String executable, String arguments) {
      using (Process importreg = new Process {
        StartInfo = {
          FileName = executable,
          Arguments = arguments,
          ErrorDialog = false,
          WindowStyle = ProcessWindowStyle.Minimized
        }
      }) {
        importreg.Start();
        // Waits at most 300000 ms (five minutes), then returns whether or not reg.exe has
        // finished. The exit code is never read, so a failed import does not change the
        // ActionResult.
        importreg.WaitForExit(300000);
      }
    }

  }
}
