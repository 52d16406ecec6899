/*
 * Deletes a given relative path from each user profile folder on the system drive, as a Windows
 * Installer custom action. The entry method reads the custom action data and splits it on '|'. It
 * rejects a root or protected AppData path through CompareString, then walks the profile folders
 * and passes each target to Delete. Delete removes a file directly or hands a folder to the
 * recursive DeleteDirectory, and read-only flags are cleared before anything is deleted.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Linq;
using FileAttributes = System.IO.FileAttributes;

namespace RemoveFromUserProfile
{
    public class CustomAction
    {
        [CustomAction]
        public static ActionResult RemoveFromUserProfile(Session session)
        {
            session.Log("Begin RemoveFromUserProfile");
            // The data is a path optionally followed by "users" and/or "default" fields, and an
            // empty string fails the action before anything is touched.
            string data = session.CustomActionData.ToString();
            session.Log($"Args: {data}");
            if(String.IsNullOrEmpty(data))
            {
                session.Log("Arguments are not set.");
                return ActionResult.Failure;
            }
            string[] parameters = data.Split('|');
            string safePath = parameters[0];
            // CompareString strips leading whitespace and backslashes from both ends first, so
            // "\AppData\Roaming\" is rejected like "appdata\roaming", and an empty or
            // all-backslash path matches the empty string and fails.
            if (CompareString(safePath, string.Empty) ||
                CompareString(safePath, "appdata") ||
                CompareString(safePath, "appdata\\roaming") ||
                CompareString(safePath, "appdata\\local") ||
                CompareString(safePath, "appdata\\locallow") ||
                CompareString(safePath, "appdata\\locallow\\Microsoft") ||
                CompareString(safePath, "appdata\\roaming\\Microsoft") ||
                CompareString(safePath, "appdata\\local\\Microsoft"))
            {
                session.Log($"It is not allowed to remove {safePath}.");
                return ActionResult.Failure;
            }

            bool includeUsers;
            bool includeDefaultUser;
            // With only a path, such as "AppData\Local\Foo", both the default profile and every
            // user profile are targeted. With "AppData\Local\Foo|users", only profiles not named
            // "default" are targeted.
            if (parameters.Length == 1)
            {
                includeUsers = true;
                includeDefaultUser = true;
            }
            else
            {
                includeUsers = parameters.Contains("users", StringComparer.OrdinalIgnoreCase);
                includeDefaultUser = parameters.Contains("default", StringComparer.OrdinalIgnoreCase);
            }

            var usersFolder = Environment.ExpandEnvironmentVariables(@"%SYSTEMDRIVE%\Users\");
            string[] dirs = System.IO.Directory.GetDirectories(usersFolder);
            foreach (string dir in dirs)
            {
                DirectoryInfo di = new DirectoryInfo(dir);
                // Skips the listed special folder names and any folder without an NTUSER.DAT file,
                // so only folders holding that file are treated as profiles.
                if (string.Equals(di.Name, "newuser", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(di.Name, "all users", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(di.Name, "default user.original", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(di.Name, "localservice", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(di.Name, "networkservice", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(di.Name, "public", StringComparison.OrdinalIgnoreCase)
                    || !System.IO.File.Exists(System.IO.Path.Combine(usersFolder, di.Name, "NTUSER.DAT")))
                {
                    continue;
                }
                // Leading backslashes are trimmed because Path.Combine treats a second argument
                // starting with "\" as rooted and would drop the profile folder.
                string targetPath = Path.Combine(di.FullName, safePath.TrimStart('\\'));
                // The folder named "default" is governed by includeDefaultUser and every other
                // folder by includeUsers, so each profile is deleted at most once.
                if (includeDefaultUser && string.Equals(di.Name, "default", StringComparison.OrdinalIgnoreCase))
                {
                    Delete(targetPath, session);
                }
                if (includeUsers && !string.Equals(di.Name, "default", StringComparison.OrdinalIgnoreCase))
                {
                    Delete(targetPath, session);
                }
            }
            session.Log("End RemoveFromUserProfile");
            return ActionResult.Success;
        }

        /// <summary>
        /// A path that is neither an existing file nor an existing directory is skipped without
        /// logging.
        /// </summary>
        private static void Delete(string path, Session session)
        {
            if (System.IO.File.Exists(path))
            {
                session.Log($"Removing {path}");
                FileInfo fi = new FileInfo(path);
                if (fi.IsReadOnly)
                {
                    fi.IsReadOnly = false;
                    fi.Delete();
                }
                else
                {
                    fi.Delete();
                }
            }
            else if (System.IO.Directory.Exists(path))
            {
                session.Log($"Removing {path}");
                DeleteDirectory(path);
            }
        }

        /// <summary>
        /// Only leading whitespace is trimmed, so a trailing space keeps an otherwise matching path
        /// from being rejected.
        /// </summary>
        private static bool CompareString(string originalString, string comparisonString)
        {
            originalString = originalString.TrimStart().TrimStart('\\').TrimEnd('\\');
            if (originalString.Equals(comparisonString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes the files at this level, then recurses into each subfolder, then deletes the
        /// folder itself, which must be empty by then for the non-recursive Delete to succeed.
        /// </summary>
        private static void DeleteDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            var directory = new DirectoryInfo(path);
            if (directory.Attributes.HasFlag(FileAttributes.ReparsePoint))
            {
                // Do not search reparse points: remove the link itself
                directory.Delete();
                return;
            }
            // The read-only attribute is cleared here so the final Delete of this folder can
            // succeed.
            if (directory.Attributes.HasFlag(FileAttributes.ReadOnly))
            {
                directory.Attributes &= ~FileAttributes.ReadOnly;
            }

            foreach (FileInfo file in directory.EnumerateFiles("*", SearchOption.TopDirectoryOnly))
            {
                if (file.IsReadOnly)
                {
                    file.IsReadOnly = false;
                }
                file.Delete();
            }
            foreach (DirectoryInfo subdirectory in directory.EnumerateDirectories("*", SearchOption.TopDirectoryOnly))
            {
                DeleteDirectory(subdirectory.FullName);
            }
            directory.Delete();
        }
    }
}
