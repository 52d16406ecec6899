/*
 * Applies a .reg payload written for HKEY_CURRENT_USER to user profiles on the machine as an
 * installer custom action. The payload from CustomActionData is retargeted to a temporary
 * HKEY_USERS mount name. It is then imported three ways: into each profile's NTUSER.DAT hive
 * loaded with reg.exe, into the SID key of each account the WMI query returns, and into each SID
 * hive currently under HKEY_USERS. RunProcess launches reg.exe hidden and waits up to five minutes
 * per call. One shared temp file holds the payload and is deleted in the finally block, while
 * per-SID copies are written and deleted one at a time.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using System.Security.Principal;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;
using System.Text;

namespace ApplyHKCUForAllUsers
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult ApplyHKCUForAllUsers(Session session)
        {
            var tempRegFile = string.Concat(Path.GetTempPath(), Guid.NewGuid().ToString(), ".reg");
            // The sysnative path resolves only for a 32-bit process on 64-bit Windows, so when it
            // exists the 64-bit reg.exe is used instead of the redirected 32-bit one.
            string reg64 = @"C:\Windows\sysnative\reg.exe";
            string reg86 = @"C:\Windows\system32\reg.exe";
            if (File.Exists(reg64))
            {
                reg86 = reg64;
            }

            try
            {
                session.Log("Begin ApplyHKCUForAllUsers");

                var registrySettings = session.CustomActionData.ToString();
                // A header such as [HKEY_CURRENT_USER\Software\X] becomes
                // [HKEY_USERS\ApplyHKCUForAllUsers\Software\X], the name each hive is loaded under
                // below, so one file serves every loaded profile.
                registrySettings = registrySettings.Replace("[HKEY_CURRENT_USER", @"[HKEY_USERS\ApplyHKCUForAllUsers");

                if (registrySettings != null)
                {
                    // Encoding.Unicode writes UTF-16 with a byte order mark, the encoding reg.exe
                    // import accepts for version 5 .reg files.
                    File.WriteAllLines(tempRegFile, new string[] { registrySettings }, Encoding.Unicode);
                }
                else
                {
                    session.Log("Registry file content is not set.");
                    return ActionResult.Failure;
                }

                // Profiles are found by folder under %SYSTEMDRIVE%\Users rather than from the
                // registry.
                var usersFolder = Environment.ExpandEnvironmentVariables(@"%SYSTEMDRIVE%\Users\");

                var users = Directory.GetDirectories(usersFolder);

                foreach (var user in users)
                {
                    var dirInfo = new DirectoryInfo(user);
                    // Skips the listed non-user folder names, compared case-insensitively, and any
                    // folder without an NTUSER.DAT hive file.
                    if (!string.Equals(dirInfo.Name, "newuser", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(dirInfo.Name, "all users", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(dirInfo.Name, "default user", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(dirInfo.Name, "default user.original", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(dirInfo.Name, "localservice", StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(dirInfo.Name, "networkservice", StringComparison.OrdinalIgnoreCase) &&
                        File.Exists(Path.Combine(Path.Combine(usersFolder, dirInfo.Name), "NTUSER.DAT")))
                    {
                        session.Log("Importing registry for:" + dirInfo.Name);
                        // Load, import and unload run in this order for each profile, and because
                        // every profile reuses one mount name, the unload must complete before the
                        // next load.
                        RunProcess(reg86, @"load HKEY_USERS\ApplyHKCUForAllUsers """ + Path.Combine(Path.Combine(usersFolder, dirInfo.Name), "NTUSER.DAT") + @"""");
                        RunProcess(reg86, @"import """ + tempRegFile + @"""");
                        RunProcess(reg86, @"unload HKEY_USERS\ApplyHKCUForAllUsers");
                    }
                }

                string tempRegFileTemp = string.Empty;
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_UserAccount Where AccountType = 512 AND LocalAccount = 1"))
                using (ManagementObjectCollection collection = searcher.Get())
                {
                    foreach (ManagementObject user in collection)
                    {
                        // A fresh temp file is written per account, with the mount name in the
                        // headers swapped for the SID, e.g.
                        // [HKEY_USERS\S-1-5-21-1-2-3-1001\Software\X], so import writes straight
                        // into that user's key.
                        tempRegFileTemp = string.Concat(Path.GetTempPath(), Guid.NewGuid().ToString(), ".reg");
                        foreach (var item in user.Properties)
                        {
                            if (item.Name.Equals("SID", StringComparison.OrdinalIgnoreCase))
                            {
                                session.Log("Importing registry for SID:" + item.Value);
                                File.WriteAllLines(tempRegFileTemp, new string[] { registrySettings.Replace(@"[HKEY_USERS\ApplyHKCUForAllUsers", @"[HKEY_USERS\" + item.Value) }, Encoding.Unicode);
                                RunProcess(reg86, @"import """ + tempRegFileTemp + @"""");
                                // all done
                                File.Delete(tempRegFileTemp);
                            }
                        }
                    }
                }

                var sids = Registry.Users.GetSubKeyNames();
                // Keeps subkeys starting S-1-12-1- or S-1-5-21- but not ending _Classes, e.g.
                // S-1-5-21-1-2-3-1001 is kept while S-1-5-21-1-2-3-1001_Classes and S-1-5-18 are
                // dropped.
                var sidsFiltered = Array.FindAll<string>(sids, (str) => { return (str.StartsWith("S-1-12-1-", StringComparison.OrdinalIgnoreCase) || str.StartsWith("S-1-5-21-", StringComparison.OrdinalIgnoreCase)) && !str.EndsWith("_Classes", StringComparison.OrdinalIgnoreCase); });
                foreach (var sid in sidsFiltered)
                {
                    tempRegFileTemp = string.Concat(Path.GetTempPath(), Guid.NewGuid().ToString(), ".reg");
                    File.WriteAllLines(tempRegFileTemp, new string[] { registrySettings.Replace(@"[HKEY_USERS\ApplyHKCUForAllUsers", @"[HKEY_USERS\" + sid) }, Encoding.Unicode);
                    session.Log("Importing registry for SID:" + sid);
                    RunProcess(reg86, @"import """ + tempRegFileTemp + @"""");
                    // all done
                    File.Delete(tempRegFileTemp);
                }
                
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining imports and reports Failure, and the finally
                // block still removes the shared payload file.
                session.Log(string.Concat("Error occurred in ApplyHKCUForAllUsers: ", ex.Message));
                return ActionResult.Failure;
            }
            finally
            {
                File.Delete(tempRegFile);
            }

            session.Log("End ApplyHKCUForAllUsers");

            return ActionResult.Success;
        }

        /// <summary>
        /// Blocks until the process exits or five minutes pass; neither the WaitForExit result nor
        /// the exit code is returned, so callers carry on either way.
        /// </summary>
        public static void RunProcess(string executable, string arguments)
        {
            using (Process process_ = new Process())
            {
                process_.StartInfo.FileName = executable;
                process_.StartInfo.Arguments = arguments;
                process_.StartInfo.ErrorDialog = false;
                process_.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                process_.Start();
                process_.WaitForExit((int)TimeSpan.FromMinutes(5).TotalMilliseconds);
            }
        }
    }
}
