/*
 * Copies a file or a whole folder tree from a source path into every real user profile under the
 * system drive's Users folder, as a Windows Installer custom action. It reads three pipe-separated
 * key=value settings from the custom action data, checks them, and then walks each profile folder
 * that holds an NTUSER.DAT file, skipping a fixed set of service and template folder names. Files
 * go through CopyFile, and folders go through CopyFilesRecursively, which also ends in CopyFile.
 * Because of this, a failed copy of a single file is logged and does not fail the action.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace CopyToUserProfile
{
    public class CustomAction
    {
        [CustomAction]
        public static ActionResult CopyToUserProfile(Session session)
        {
            session.Log("Begin CopyToUserProfile");

            // split customACtionData
            string customActionData = session.CustomActionData.ToString();
            // The parts are read by position: source, destination, replace. For example,
            // "source=C:\data\a.txt|destination=AppData\Foo|replace=true" gives three parts.
            string[] param = customActionData.Split('|');

            // Any other count fails the action before anything is copied.
            if (param.Length != 3)
            {
                session.Log("Incorrect number of parameters: " + customActionData + ".");
                return ActionResult.Failure;
            }

            // get source
            string source = Regex.Split(param[0], "source=", RegexOptions.IgnoreCase)[1];
            // get relative destionation
            string destination = Regex.Split(param[1], "destination=", RegexOptions.IgnoreCase)[1];
            // get replace
            string replace = Regex.Split(param[2], "replace=", RegexOptions.IgnoreCase)[1];

            // An empty destination is allowed and means the profile root. Only source and replace
            // must have a value.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(replace))
            {
                session.Log("Parameters could not be parsed.");
                return ActionResult.Failure;
            }
            else
            {
                session.Log("source=" + source + " | destination=" + destination + " | replace=" + replace);
            }

            // convert replace to bool
            bool replaceBool = false;
            // bool.TryParse accepts only "true" or "false", in any letter case. Values such as "1"
            // or "yes" end the action with Failure.
            if (!bool.TryParse(replace, out replaceBool))
            {
                session.Log("Replace parameter is not boolean.");
                return ActionResult.Failure;
            }

            // get user profile dir
            string userProfileDir = Environment.ExpandEnvironmentVariables(@"%SYSTEMDRIVE%\Users\");
            // get sub directories
            DirectoryInfo[] dirs = new DirectoryInfo(userProfileDir).GetDirectories();
            foreach (var dir in dirs)
            {
                // A folder counts as a profile only if it holds an NTUSER.DAT file and its name,
                // compared without regard to case, is not one of the excluded names.
                if (!string.Equals(dir.Name, "newuser", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(dir.Name, "all users", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(dir.Name, "default user.original", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(dir.Name, "localservice", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(dir.Name, "networkservice", StringComparison.OrdinalIgnoreCase) &&
                    File.Exists(Path.Combine(userProfileDir, dir.Name, @"NTUSER.DAT")))
                {
                    session.Log(dir.Name);

                    // The source is checked inside the loop. If no folder qualifies as a profile,
                    // the action returns Success without looking at the source at all.
                    if (File.Exists(source))
                    {
                        // get file name
                        string sourceFileName = Path.GetFileName(source);
                        // get target dir
                        string targetDir;
                        if (string.IsNullOrEmpty(destination))
                        {
                            targetDir = dir.FullName;
                        }
                        else
                        {
                            targetDir = Path.Combine(dir.FullName, destination);
                        }
                        // create target directory if it does not exist
                        if (!Directory.Exists(targetDir))
                        {
                            // The file's parent folder has to exist before File.Copy runs.
                            Directory.CreateDirectory(targetDir);
                        }
                        // create target file path
                        string target = Path.Combine(targetDir, sourceFileName);
                        // copy file to target
                        CopyFile(session, source, target, replaceBool);
                    }
                    else if (Directory.Exists(source))
                    {
                        DirectoryInfo di = new DirectoryInfo(source);
                        // create target dir path
                        string target;
                        if (string.IsNullOrEmpty(destination))
                        {
                            target = Path.Combine(dir.FullName, di.Name);
                        }
                        else
                        {
                            target = Path.Combine(dir.FullName, destination, di.Name);
                        }
                        // copy dir to target
                        CopyFilesRecursively(session, source, target, replaceBool);
                    }
                    else
                    {
                        session.Log("Source does not exist.");
                        // Profiles handled before this point keep the files already copied to
                        // them.
                        return ActionResult.Failure;
                    }
                }
            }

            session.Log("End CopyToUserProfile");

            return ActionResult.Success;
        }

        /// <summary>
        /// Mirrors the source tree depth-first. It copies the files of the current folder first,
        /// then repeats for each subfolder under the matching target subfolder, creating that
        /// subfolder as needed.
        /// </summary>
        public static void CopyFilesRecursively(Session session, string source, string target, bool replace)
        {
            // create folder if it doesn't exist
            if (!Directory.Exists(target))
            {
                Directory.CreateDirectory(target);
            }

            // copy files
            foreach (string path in Directory.GetFiles(source))
            {
                string fileName = Path.GetFileName(path);
                string to = Path.Combine(target, fileName);
                CopyFile(session, path, to, replace);
            }

            // copy sub folfer recursively
            foreach (string path in Directory.GetDirectories(source))
            {
                string dirName = Path.GetFileName(path);
                string to = Path.Combine(target, dirName);
                CopyFilesRecursively(session, path, to, replace);
            }
        }

        private static void CopyFile(Session session, string source, string target, bool replace)
        {
            try
            {
                // When replace is false and the target already exists, File.Copy throws. The catch
                // below logs the error, so the existing file is kept and copying goes on.
                File.Copy(source, target, replace);
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the caller is not told that the copy failed.
                session.Log(ex.Message);
            }
        }
    }
}
